/*
 * Records one store purchase waiting to be logged to the server. It holds the player identity
 * captured at construction plus either iOS receipt fields or Android order fields. CustomDB's
 * LogIOSIAP and LogAndroidIAP read those fields, and entryStatus marks which platform path the
 * entry belongs to and whether it is pending, invalid or verified.
 */
using UnityEngine;
using System;

[Serializable]
public class IAPPendingEntry {

	public pendingEntryStatus entryStatus;
	public DateTime date;
	public string username;
	/// <summary>
	/// LogIOSIAP runs this through long.Parse, so iOS entries need a numeric id here.
	/// </summary>
	public string userId; //during serialisation, converted from ulong to string
	
	public string productIdentifier;
	public int terraAmount;

	public string base64EncodedTransactionReceipt; //for iOS fraud protection
	public string transactionIdentifier; //for iOS fraud protection

	public string packageName;
	public string orderId;
	public string developerPayload;
	public string type;
	public string purchaseToken;
	public string signature;
	public string originalJson;

	public enum pendingEntryStatus
	{
		developer = 0,
		iOSPending = 1,
		iOSInvalid = 2,
		AndroidPending = 11,
		AndroidInvalid = 12,
		Verified = 50 
	}

	public int quantity
	{
		get
		{
			// Always 1; this is the quantity sent to the iOS log endpoint.
			return 1;
		}
	}

	/// <summary>
	/// Leaves every field at its default, so entryStatus is developer (0) and the strings are null.
	/// </summary>
	public IAPPendingEntry()
	{}

	//used for backwards compatibility when iOS Receipt was not available. uses product ID to confirm
	public IAPPendingEntry(string newProductID, int newTerraAmount, pendingEntryStatus entryStatusOverride = pendingEntryStatus.developer)
	{
		// Each constructor that takes arguments reads PlayerData.instance, so it must exist when
		// an entry is built.
		this.username = PlayerData.instance.db_Username;
		this.userId = PlayerData.instance.db_User_id;
		// Local time from DateTime.Now, taken at construction.
		date = DateTime.Now;
		productIdentifier = newProductID;
		terraAmount = newTerraAmount;

		entryStatus = entryStatusOverride;
	}
	
	//iOS constructor
	public IAPPendingEntry(string newProductID, int newTerraAmount, string newTransactionId, string newBase64Receipt)
	{
		username = PlayerData.instance.db_Username;
		userId = PlayerData.instance.db_User_id;
		
		date = DateTime.Now;
		productIdentifier = newProductID;
		
		terraAmount = newTerraAmount;

		entryStatus = pendingEntryStatus.iOSPending;
		base64EncodedTransactionReceipt = newBase64Receipt;
		transactionIdentifier = newTransactionId;
	}

	//Android constructor
	public IAPPendingEntry(string newProductID, int newTerraAmount, string newpackageName, string neworderId, string newdeveloperPayload, 
	                       string newtype, string newpurchaseToken, string newsignature, string neworiginalJson)
	{
		username = PlayerData.instance.db_Username;
		userId = PlayerData.instance.db_User_id;

		date = DateTime.Now;
		productIdentifier = newProductID;
		
		terraAmount = newTerraAmount;
		
		entryStatus = pendingEntryStatus.AndroidPending;
		packageName = newpackageName;
		orderId = neworderId;
		developerPayload = newdeveloperPayload;
		type = newtype;
		purchaseToken = newpurchaseToken;
		signature = newsignature;
		originalJson = neworiginalJson;
	}
}
