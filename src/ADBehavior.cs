/// <summary>
/// Holds one optional callback, set through the shared static instance, and invokes it whenever ad
/// code reports a click.
/// </summary>
public class ADBehavior
{		
	private ADBehaviorADDidClick clickCallback; 
	public static ADBehavior instance = new ADBehavior();

	public ADBehavior ()
	{
	}
	public void SetADClickCallback(ADBehaviorADDidClick didClickCallback)
	{
		clickCallback = didClickCallback;
	}
	public void ADDidClick()
	{
		if (clickCallback != null)
		{
			clickCallback();
		}
	}
}
