/// <summary>
/// Swaps between the product list and a status message with an optional close control, and every
/// show starts on the product list. When a closable status appears, focus moves to button index 3.
/// </summary>
public class InAppsScreen : GameScreen
{
	public UnityEngine.GameObject productsObject;
	public UnityEngine.GameObject statusObject;
	public UnityEngine.GameObject closeObject;
	public SpriteText statusLabel;
	
	public void showStatus(bool statusVisible, string statusText, bool hasCLose = true)
	{
		productsObject.SetActive(!statusVisible);
		statusObject.SetActive(statusVisible);
		if(statusVisible)
		{
			statusLabel.Text = statusText;
		}
		closeObject.SetActive(hasCLose);
		if(hasCLose && statusVisible)
		{
			this.setFocusOver(3);	
		}
	}
	
	public override void show() 
	{
		base.show();
		this.showStatus(false, string.Empty);
	}
}
