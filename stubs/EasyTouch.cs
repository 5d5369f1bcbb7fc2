// Stand-in for the EasyTouch plug-in: the host's taps (Engine.Tap) raise On_TouchStart.
namespace HedgehogTeam.EasyTouch
{
	public class Gesture
	{
	}

	public class EasyTouch
	{
		public delegate void TouchStartHandler(Gesture gesture);

		public static event TouchStartHandler On_TouchStart;

		internal static void TouchStart()
		{
			if (On_TouchStart != null)
				On_TouchStart(new Gesture());
		}
	}
}
