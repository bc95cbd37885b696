/*
 * Relays menu choices to the ControllerPaintMenu on the assigned toolbox object, looking that
 * component up again on every call. The colour handlers pass this item's sprite colour, so each
 * swatch carries its own value.
 */
using UnityEngine;

public class PaintToolDetail : MonoBehaviour 
{
	public GameObject toolbox;
	public tk2dSprite sprite;

	public void selectColor()
	{
		// The colour is read from the sprite when clicked, so tinting the sprite changes what gets
		// selected.
		toolbox.GetComponent<ControllerPaintMenu>().selectColor(this.sprite.color);
	}

	public void selectWaxColor()
	{
		toolbox.GetComponent<ControllerPaintMenu>().selectWaxColor(this.sprite.color);
	}

	public void selectPencilColor()
	{
		toolbox.GetComponent<ControllerPaintMenu>().selectPencilColor(this.sprite.color);
	}

	/// <summary>
	/// The tip and snapshot handlers send no data, so the controller decides what each one means.
	/// </summary>
	public void selectSmallTip()
	{
		toolbox.GetComponent<ControllerPaintMenu>().selectSmallTip();
	}

	public void selectBigTip()
	{
		toolbox.GetComponent<ControllerPaintMenu>().selectBigTip();
	}

	public void selectSmallTipWax()
	{
		toolbox.GetComponent<ControllerPaintMenu>().selectSmallTipWax();
	}

	public void selectBigTipWax()
	{
		toolbox.GetComponent<ControllerPaintMenu>().selectBigTipWax();
	}

	public void selectSmallTipPen()
	{
		toolbox.GetComponent<ControllerPaintMenu>().selectSmallTipPen();
	}

	public void selectBigTipPen()
	{
		toolbox.GetComponent<ControllerPaintMenu>().selectBigTipPen();
	}

	public void takeSnapShot()
	{
		toolbox.GetComponent<ControllerPaintMenu>().takeSnapShot();
	}
}
