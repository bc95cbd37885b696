using UnityEngine;

/// <summary>
/// An entry of GameState.ListCards and GameState.CurrenCard.
/// </summary>
public class Card
{
}
