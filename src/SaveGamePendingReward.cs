/*
 * A reward waiting in the save game to be handed over (an item or currency with its count),
 * under the transaction id it will be granted with.
 */
using System.Collections;

public class SaveGamePendingReward : SaveGameElement<SaveGamePendingReward>
{
	public SaveGamePendingReward()
	{
		TransactionId = string.Empty;
		ItemName = string.Empty;
		Reason = string.Empty;
	}

	public SaveGamePendingReward(string transactionId, string itemName, int itemCount, string reason, bool receive)
	{
		TransactionId = transactionId;
		ItemName = itemName;
		ItemCount = itemCount;
		Reason = reason;
		Receive = receive;
	}

	public string TransactionId { get; set; }
	public string ItemName { get; set; }
	public int ItemCount { get; set; }
	public string Reason { get; set; }
	/// <summary>
	/// Whether the player is to be shown the reward when it is handed over.
	/// </summary>
	public bool Receive { get; set; }

	protected override void CopyFrom(SaveGamePendingReward other)
	{
		TransactionId = other.TransactionId;
		ItemName = other.ItemName;
		ItemCount = other.ItemCount;
		Reason = other.Reason;
		Receive = other.Receive;
	}

	protected override bool MergeFrom(SaveGamePendingReward other)
	{
		return false;
	}

	protected override void Save(Hashtable data)
	{
		data["transaction_id"] = TransactionId;
		data["item_name"] = ItemName;
		data["item_count"] = ItemCount;
		data["reason"] = Reason;
		data["receive"] = Receive;
	}

	protected override void Load(Hashtable data)
	{
		TransactionId = HashtableUtils.GetString(data, "transaction_id", string.Empty);
		ItemName = HashtableUtils.GetString(data, "item_name", string.Empty);
		ItemCount = HashtableUtils.GetInt(data, "item_count", 0);
		Reason = HashtableUtils.GetString(data, "reason", string.Empty);
		Receive = HashtableUtils.GetBool(data, "receive", false);
	}
}
