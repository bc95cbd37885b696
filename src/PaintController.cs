/*
 * Switches brush GameObjects on and off and forwards brush or eraser selection to Painter. The
 * methods are private, yet SendMessage can still reach them because Unity looks methods up by
 * name.
 */
using UnityEngine;


public class PaintController : MonoBehaviour {


    public GameObject WaxBrush;
    public GameObject EraserBrush;
    public GameObject Painter;


    // Use this for initialization
    void Start () {

	}

    // Update is called once per frame
    void Update()
    {

    }

    private void disableAllBrushes()
    {
        EraserBrush.SetActive(false);
    }

    private void enableWaxBrush()
    {

        disableAllBrushes();
        WaxBrush.SetActive(true);
    }

    private void enableEraserBrush()
    {
        disableAllBrushes();
        EraserBrush.SetActive(true);
    }


    private void SetPainterToBrush()
    {
        Painter.SendMessage("SelectBrush");
    }

    private void SetPainterToEraser()
    {
        Painter.SendMessage("SelectEraser");
    }

}
