using UnityEngine;

/// <summary>
/// Receives the paint menu's messages and hands the chosen tool's colour and size to the
/// CPKPicture on the same object. The picture's fill or draw type is left as the scene set it.
/// </summary>
public class Painter : MonoBehaviour {

	// Brush sizes in texture pixels, small tip then big tip
	public int smallBrush = 8;
	public int bigBrush = 20;
	public int smallPencil = 4;
	public int bigPencil = 10;
	public int smallWax = 12;
	public int bigWax = 28;
	public int smallEraser = 16;
	public int bigEraser = 40;

	// Last colour chosen, brought back when a drawing tool follows an eraser
	Color color;

	CPKPicture picture { get { return GetComponent<CPKPicture>(); } }

	void Awake () {
		color = picture.brushColor;
	}

	public void SetColor (Color c) {
		color = c;
		picture.brushColor = c;
	}

	public void SelectBrush () { Use(smallBrush, color); }
	public void SelectSmallTip () { Use(smallBrush, color); }
	public void SelectBigTip () { Use(bigBrush, color); }
	public void SelectPencil () { Use(smallPencil, color); }
	public void SelectSmallPencil () { Use(smallPencil, color); }
	public void SelectBigPencil () { Use(bigPencil, color); }
	public void SelectSmallWax () { Use(smallWax, color); }
	public void SelectBigWax () { Use(bigWax, color); }

	// CPKPicture erases where the brush has the background colour
	public void SelectEraser () { Use(smallEraser, picture.backgroundColor); }
	public void SelectSmallEraser () { Use(smallEraser, picture.backgroundColor); }
	public void SelectBigEraser () { Use(bigEraser, picture.backgroundColor); }

	public void ResetBackground () {
		picture.Clear();
	}

	// The picture takes no input while the menu is up
	public void SelectNone () {
		picture.enabled = false;
	}

	public void ShowDraw () {
		picture.enabled = true;
	}

	public void setPlatform2x () {
		smallBrush *= 2; bigBrush *= 2;
		smallPencil *= 2; bigPencil *= 2;
		smallWax *= 2; bigWax *= 2;
		smallEraser *= 2; bigEraser *= 2;
		picture.brushSize *= 2;
	}

	void Use (int size, Color c) {
		picture.enabled = true;
		picture.brushSize = size;
		picture.brushColor = c;
	}
}
