// Stand-in for the Android Native plugin's AN_Intent: an Android intent, reduced to its action.
namespace SA.Android.Content
{
	public class AN_Intent
	{
		public string Action { get; private set; }

		public AN_Intent(string action)
		{
			Action = action;
		}
	}
}
