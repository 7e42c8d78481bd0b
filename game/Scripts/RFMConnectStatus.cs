/// <summary>
/// Result of SyncManager.DoCheckInternetConnection: the server answered, the server reported
/// maintenance, or the server (or the network) could not be reached.
/// </summary>
public enum RFMConnectStatus
{
	success,
	maintenance,
	notReachable
}
