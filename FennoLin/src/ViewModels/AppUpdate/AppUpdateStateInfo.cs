/*
 * Pairs an update check status with an update state; both are set only in the constructor because
 * their setters are private.
 */
using Services.AppUpdate;

namespace FennoLin.ViewModels.AppUpdate
{
	public class AppUpdateStateInfo
	{
		public AppUpdateStateInfo(AppUpdateCheckStatus status, AppUpdateState state)
		{
			Status = status;
			State = state;
		}

		public AppUpdateState State { get; private set; }

		public AppUpdateCheckStatus Status { get; private set; }
	}
}
