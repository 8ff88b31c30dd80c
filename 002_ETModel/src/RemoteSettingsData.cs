/*
 * Holds three remote-settings status values, all false or zero until something sets them.
 */
namespace ETModel
{

	public class RemoteSettingsData
	{
		public bool wasUpdatedFromServer;
		public bool settingsChanged;
		public int serverResponse;

		public RemoteSettingsData()
		{
			wasUpdatedFromServer = false;
			settingsChanged = false;
			serverResponse = 0;
		}
	}
}
