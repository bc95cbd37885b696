using UnityEngine;

/// <summary>
/// The viewer's controller; the paint menu only looks it up on its sheet controller.
/// </summary>
public class ViewerController : MonoBehaviour
{
}
