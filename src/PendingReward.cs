/// <summary>
/// Holds a reward together with the transaction id and reason to grant it under.
/// </summary>
public class PendingReward
{
	public Reward reward;
	public string transactionId;
	public string reason;
}
