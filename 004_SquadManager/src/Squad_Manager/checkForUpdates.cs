/*
 * Declares an internal class with a static thread field and method.
 */
namespace Squad_Manager
{
	internal class checkForUpdates
	{
		static System.Threading.Thread myThread;

		public static void doIt()
		{
			
		}
	}
}
