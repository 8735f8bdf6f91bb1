using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Newtonsoft.Json;

namespace Kiss.IAP
{
	/// <summary>
	/// In-memory record of one payment not yet released. Entries read from disk carry filePath,
	/// paymentInfo and sku only; the other fields keep their defaults.
	/// </summary>
	public class UnreleasedPaymentsData
	{
		/// <summary>
		/// Product identifier.
		/// </summary>
		public string sku;

		/// <summary>
		/// ID of the sale.
		/// </summary>
		public int saleId;

		/// <summary>
		/// File where payment data is stored.
		/// </summary>
		public string filePath;

		/// <summary>
		/// The payment information.
		/// </summary>
		public string paymentInfo;

		/// <summary>
		/// Is the payment being realsed now.
		/// </summary>
		public bool isLocked;
		
		/// <summary>
		/// The state for currently finishing purchase.
		/// </summary>
		public Mellemex.Utils.ProgressState state;

		/// <summary>
		/// Callback for currently finishing purchase.
		/// </summary>
		public Mellemex.Utils.WaitCallback completed;

		/// <summary>
		/// Indicates whrere the purchase was made from.
		/// </summary>
		public string source;

		/// <summary>
		/// Clearing the lock lets GetFirstUnlockedUnreleasedPayment and GetUnlockedPaymentCount see
		/// this payment again.
		/// </summary>
		public void UnlockPayment ()
		{
			isLocked = false;
		}
	}

	public class FailedPurchaseInfo
	{
		/// <summary>
		/// Product identifier.
		/// </summary>
		public string packName;

		/// <summary>
		/// Identifier of an unsuccessful transaction.
		/// </summary>
		public string transactionId;
	}

	public class Receipt
	{
		/// <summary>
		/// Payment verification system name
		/// </summary>
		public string store;

		/// <summary>
		/// Transaction identifier.
		/// </summary>
		public string transactionID;

		/// <summary>
		/// Receipt.
		/// </summary>
		public string payload;
	}

	public class Payload
	{
		/// <summary>
		/// JSON task body for verification in GooglePlay.
		/// </summary>
		public string json;

		/// <summary>
		/// Transaction signature for verification in GooglePlay.
		/// </summary>
		public string signature;
	}

	public class GooglePlayPurchaseData
	{
		/// <summary>
		/// Internal identifier of the order being made in GooglePlay.
		/// </summary>
		public string orderId;

		/// <summary>
		/// Identification of the application for which the product is purchased.
		/// </summary>
		public string packageName;

		/// <summary>
		/// Product identifier.
		/// </summary>
		public string productId;

		/// <summary>
		/// Purchase time in the format UNIX-Timestamp, in milliseconds.
		/// </summary>
		public long purchaseTime;

		/// <summary>
		/// Purchase status.
		/// </summary>
		public int purchaseState;

		/// <summary>
		/// Product Tracking Number
		/// </summary>
		public string purchaseToken;
	}

	/// <summary>
	/// JSON shape of each payment file from format version 2 on; older files held the raw receipt
	/// text.
	/// </summary>
	public class UnreleasedPaymentFile
	{
		public string receipt;
		public string sku;
	}

	/// <summary>
	/// Content of the "unreleasedPaymentsVersion" file in the root of persistentDataPath, not in
	/// the payments directory.
	/// </summary>
	public class VersionFile
	{
		public int version;
	}
	
	public class UnreleasedPayments
	{
		const string _unreleasedPaymentsKey = "unreleasedPayments";
		/// <summary>
		/// Raising this makes CheckFilesVersion rewrite the version file and call
		/// UpdateAllDataVersion; only data below version 2 is converted there.
		/// </summary>
		const int currentVersion = 3;
		bool verboseLogging = false;

		List<UnreleasedPaymentsData> _unreleasedPaymentsData = new List<UnreleasedPaymentsData> ();

		public UnreleasedPayments (bool verboseLogging)
		{
			this.verboseLogging = verboseLogging;
		}

		/*
		* Adding unreleased payment.
		*/
		public void AddPayment (UnreleasedPaymentsData paymentData)
		{
			_unreleasedPaymentsData.Add (paymentData);
		}

		/*
		* Removinng unreleased payment.
		*/
		public void RemovePayment (UnreleasedPaymentsData paymentData)
		{
			_unreleasedPaymentsData.Remove (paymentData);
		}

		/// <summary>
		/// Moving the entry to the end makes GetFirstUnlockedUnreleasedPayment try other unlocked
		/// payments first. An entry not in the list is just appended.
		/// </summary>
		public void ReplacePaymentToEnd (UnreleasedPaymentsData paymentData)
		{
			_unreleasedPaymentsData.Remove (paymentData);
			_unreleasedPaymentsData.Add (paymentData);
		}

		/*
		* Getting unreleased payment.
		*/
		public UnreleasedPaymentsData GetPayment (int index)
		{
			// Out-of-range indexes are logged and give null instead of throwing.
			if (index < 0 || index >= _unreleasedPaymentsData.Count) {
				Debug.LogException (new Exception ("Failed to get unreleased payment - out of range"));
				return null;
			}
			return _unreleasedPaymentsData [index];
		}

		/*
		* Getting unreleased payment by Sku.
		*/
		public List<UnreleasedPaymentsData> GetPaymentsBySku (string sku)
		{
			return _unreleasedPaymentsData.FindAll (x => x.sku == sku);
		}

		/*
		* Getting index of unreleased payment.
		*/
		public int GetPaymentIndex (string purchaseInfo)
		{
			// Matches on exact paymentInfo text and returns -1 when nothing matches.
			return _unreleasedPaymentsData.FindIndex (x => x.paymentInfo == purchaseInfo);
		}

		/*
		* Getting count of unreleased payments.
		*/
		public int GetPaymentCount ()
		{
			return _unreleasedPaymentsData.Count;
		}

		public int GetUnlockedPaymentCount ()
		{
			int unlockedPaymentCount = 0;

			foreach (var paymentData in _unreleasedPaymentsData) {
				if (!paymentData.isLocked) {
					++unlockedPaymentCount;
				}
			}
			return unlockedPaymentCount;
		}

		/*
		* Getting first unlocked unreleased payments.
		*/
		public UnreleasedPaymentsData GetFirstUnlockedUnreleasedPayment ()
		{
			// List order decides which payment is handed out first; ReplacePaymentToEnd relies on
			// this.
			for (int i = 0; i < GetPaymentCount (); ++i) {
				if (!_unreleasedPaymentsData [i].isLocked) {
					return _unreleasedPaymentsData [i];
				}
			}
			return null;
		}

		/*
		* Reading unreleased payments list from all files.
		*/
		public void ReadUnreleasedPaymentsAll ()
		{
			try {
				string path = Path.Combine (Application.persistentDataPath, _unreleasedPaymentsKey);
				DirectoryInfo dirInfo = new DirectoryInfo (path);

				if (dirInfo.Exists) {
					var filesInfo = dirInfo.GetFiles ();

					if (verboseLogging) {
						Debug.Log ("Amount of files in unreleased payments: " + filesInfo.Length);
					}

					// The list is cleared only when the directory exists, so a missing directory
					// keeps the current entries. An exception in the loop leaves only the files
					// read so far.
					_unreleasedPaymentsData.Clear ();

					foreach (var fileInfo in filesInfo) {
						using (StreamReader fileText = fileInfo.OpenText ()) {
							var purchaseInfo = fileText.ReadToEnd ();
							// Empty files are skipped but stay on disk.
							if (purchaseInfo != string.Empty) {
								var file = JsonConvert.DeserializeObject<UnreleasedPaymentFile> (purchaseInfo);
								// Loaded entries start unlocked so they can be released again on
								// this run.
								_unreleasedPaymentsData.Add (new UnreleasedPaymentsData (){
									filePath = fileInfo.FullName,
									paymentInfo = file.receipt,
									sku = file.sku,
									isLocked = false
								});
							}
						}
					}
				}
			} catch (Exception e) {
				Debug.LogException (new Exception ("Exception when reading unreleased payments: " + e));
			}
			if (verboseLogging) {
				for (int i = 0; i < _unreleasedPaymentsData.Count; ++i) {
					Debug.Log ("Unreleased payment[" + i + "]: " + _unreleasedPaymentsData [i].paymentInfo + " Sku: " + _unreleasedPaymentsData [i].sku);
				}
			}
		}

		/*
		* Write respective pererspective of payment file for required payment.
		*/
		public UnreleasedPaymentsData WritePayment (string paymentInfo, string sku)
		{
			try {
				string path = Path.Combine (Application.persistentDataPath, _unreleasedPaymentsKey);
				DirectoryInfo dirInfo = new DirectoryInfo (path);

				if (!dirInfo.Exists) {
					dirInfo.Create ();
				}
				var filesInfo = dirInfo.GetFiles ();

				// File names must be integers. A non-numeric name makes int.Parse throw, and the
				// catch returns null without writing. Example: files "1", "2", "5" give "6"; an
				// empty directory gives "1".
				int maxName = 0;
				foreach (var fileInfo in filesInfo) {
					int currentName = int.Parse (fileInfo.Name);
					if (maxName < currentName) {
						maxName = currentName;
					}
				}

				var maxNameStr = (maxName + 1).ToString ();
				var fileInf = new FileInfo (Path.Combine (path, maxNameStr));
				// A placeholder entry for the same sku with no paymentInfo is reused instead of
				// adding a second entry. Only the first such entry is filled.
				UnreleasedPaymentsData unreleasedPaymentsData = _unreleasedPaymentsData.Find (x => x.sku == sku && x.paymentInfo == null);
				if (unreleasedPaymentsData == null) {
					// New entries start locked so they are not handed out until UnlockPayment is
					// called.
					unreleasedPaymentsData = new UnreleasedPaymentsData () {
						filePath = fileInf.FullName,
						paymentInfo = paymentInfo,
						sku = sku,
						isLocked = true
					};
					_unreleasedPaymentsData.Add (unreleasedPaymentsData);
				} else {
					unreleasedPaymentsData.filePath = fileInf.FullName;
					unreleasedPaymentsData.paymentInfo = paymentInfo;
					unreleasedPaymentsData.isLocked = true;
				}
				// The entry is updated before the write. If the file already exists, the entry is
				// still returned and points at that file.
				if (!fileInf.Exists) {
					using (StreamWriter fileText = fileInf.CreateText ()) {
						var file = new UnreleasedPaymentFile ();
						file.receipt = paymentInfo;
						file.sku = sku;
						fileText.WriteLine (JsonConvert.SerializeObject (file));
					}
					if (verboseLogging) {
						Debug.Log ("Written payment to file: " + paymentInfo + " " + sku);
					}
				} else {
					Debug.LogException (new Exception ("Payment file already exist: " + fileInf.FullName));
				}
				return unreleasedPaymentsData;
			} catch (Exception e) {
				Debug.LogException (new Exception ("Exception when writing unreleased payments: " + e));
			}

			return null;
		}

		/*
		* Remove payment file of required payment and the payment itself.
		*/
		public void RemovePaymentFromUnreleased (UnreleasedPaymentsData unreleasedPayment)
		{
			try {
				// A null filePath throws here and is only logged. The entry leaves the list only
				// when its file exists, so an entry whose file is gone stays in the list.
				FileInfo fileInfo = new FileInfo (unreleasedPayment.filePath);
				if (fileInfo.Exists) {
					if (verboseLogging) {
						Debug.Log ("Remove payment: " + unreleasedPayment.filePath + " " + unreleasedPayment.paymentInfo);
					}
					fileInfo.Delete ();
					_unreleasedPaymentsData.Remove (unreleasedPayment);
				}
			} catch (Exception e) {
				Debug.LogException (new Exception ("Exception in file removing in payments: " + e));
			}
		}

		/*
		* Check format version of files, and convert data if they are wrong.
		*/
		public void CheckFilesVersion ()
		{
			// With no version file the data counts as version 0.
			var className = "unreleasedPaymentsVersion";
			var currentVersionOfFiles = 0;

			try {
				string path = Application.persistentDataPath;
				DirectoryInfo dirInfo = new DirectoryInfo (path);

				if (dirInfo.Exists) {
					var filesInfo = dirInfo.GetFiles ();
					foreach (var fileInfo in filesInfo) {
						if (fileInfo.Name == className) {
							using (StreamReader fileText = fileInfo.OpenText ()) {
								var purchaseInfo = fileText.ReadToEnd ();
								var file = JsonConvert.DeserializeObject<VersionFile> (purchaseInfo);
								currentVersionOfFiles = file.version;
							}
							break;
						}
					}

					// The new version is stored before UpdateAllDataVersion runs, so later calls
					// skip conversion whatever its outcome.
					if (currentVersionOfFiles < currentVersion) {
						var fileInfo = new FileInfo (Path.Combine (path, className));
						using (var fileText = new StreamWriter (fileInfo.FullName, false)) {
							var file = new VersionFile ();
							file.version = currentVersion;
							fileText.WriteLine (JsonConvert.SerializeObject (file));
						}
						if (verboseLogging) {
							Debug.Log ("Written payment version to file: " + currentVersion);
						}
					}
				}
			} catch (Exception e) {
				Debug.LogException (new Exception ("Exception when reading version of unreleased payments: " + e));
			}
			if (verboseLogging) {
				Debug.Log ("Version of unreleased payment: " + currentVersionOfFiles);
			}

			// This also runs when reading the version failed, using whatever value was read by
			// then.
			if (currentVersionOfFiles < currentVersion) {
				UpdateAllDataVersion (currentVersionOfFiles);
			}
		}

		/*
		* Write all files with correct format data.
		*/
		public void UpdateAllDataVersion (int oldVersion)
		{
			try {
				string path = Path.Combine (Application.persistentDataPath, _unreleasedPaymentsKey);
				DirectoryInfo dirInfo = new DirectoryInfo (path);

				if (dirInfo.Exists) {
					var filesInfo = dirInfo.GetFiles ();

					foreach (var fileInfo in filesInfo) {
						// Only pre-version-2 files are converted: the raw text becomes the
						// receipt, and sku stays null. Going from 2 to 3 changes no data here.
						if (oldVersion < 2) {
							var receipt = string.Empty;
							using (StreamReader fileText = fileInfo.OpenText ()) {
								receipt = fileText.ReadToEnd ();
							}
							// The reader is closed first because CreateText truncates the same
							// file before writing.
							using (StreamWriter fileText = fileInfo.CreateText ()) {
								var file = new UnreleasedPaymentFile ();
								file.receipt = receipt;
								fileText.WriteLine (JsonConvert.SerializeObject (file));
							}
							if (verboseLogging) {
								Debug.Log ("Updated payment format of data in: " + fileInfo.FullName + " from " + oldVersion + " to " + currentVersion);
							}
						}
					}
				}
			} catch (Exception e) {
				Debug.LogException (new Exception ("Exception in update format of data in unreleased payments: " + e));
			}
		}
	}
}
