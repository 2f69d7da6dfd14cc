// Stand-in for the native plug-ins kit (VoxelBusters.NativePlugins: billing, media library,
// address book; VoxelBusters.Utility). There is no store and no phone: billing answers unpaid,
// the photo picker gives the file the host named, and the address book reads contacts.json
// from the data folder.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

namespace VoxelBusters.Utility
{
	public class GUIScrollView
	{
	}

	public static class StringExtensions
	{
		public static string GetPrintableString(this string value)
		{
			return value ?? "null";
		}
	}
}

namespace VoxelBusters.NativePlugins
{
	public static class NPBinding
	{
		public static readonly Billing Billing = new Billing();
		public static readonly MediaLibrary MediaLibrary = new MediaLibrary();
		public static readonly AddressBook AddressBook = new AddressBook();
	}

	public static class NPSettings
	{
		public static readonly BillingSettings Billing = new BillingSettings();
	}

	public class BillingSettings
	{
		public BillingProduct[] Products = { new BillingProduct { ProductIdentifier = "premium_membership" } };
	}

	public class BillingProduct
	{
		public string ProductIdentifier;
	}

	public enum eBillingTransactionState
	{
		PURCHASED,
		FAILED
	}

	public enum eBillingTransactionVerificationState
	{
		SUCCESS,
		FAILED
	}

	public class BillingTransaction
	{
		public string ProductIdentifier;
		public eBillingTransactionState TransactionState;
		public eBillingTransactionVerificationState VerificationState;
		public DateTime TransactionDateUTC;
		public DateTime TransactionDateLocal;
		public string TransactionIdentifier;
		public string TransactionReceipt;
		public string Error;
	}

	public class Billing
	{
		public delegate void RequestForBillingProductsCompletion(BillingProduct[] products, string error);
		public delegate void BillingTransactionCompletion(BillingTransaction transaction);
		public delegate void RestorePurchasesCompletion(BillingTransaction[] transactions, string error);

		public static event RequestForBillingProductsCompletion DidFinishRequestForBillingProductsEvent;
		public static event BillingTransactionCompletion DidFinishProductPurchaseEvent;
		public static event RestorePurchasesCompletion DidFinishRestoringPurchasesEvent;

		bool payNext;
		HashSet<string> purchased = new HashSet<string>();

		// For tests only: the next purchase is paid.
		public void PayNextPurchaseForTest()
		{
			payNext = true;
		}

		public void RequestForBillingProducts(BillingProduct[] products)
		{
			if (DidFinishRequestForBillingProductsEvent != null) DidFinishRequestForBillingProductsEvent(products, null);
		}

		internal void Reset()
		{
			payNext = false;
			purchased.Clear();
		}

		// Only a purchase a test paid for counts.
		public bool IsProductPurchased(string productIdentifier)
		{
			return purchased.Contains(productIdentifier);
		}

		// There is no store: a purchase is not paid.
		public void BuyProduct(BillingProduct product)
		{
			BillingTransaction transaction = new BillingTransaction();
			transaction.ProductIdentifier = product.ProductIdentifier;
			transaction.TransactionDateUTC = DateTime.UtcNow;
			transaction.TransactionDateLocal = DateTime.Now;
			transaction.TransactionState = payNext ? eBillingTransactionState.PURCHASED : eBillingTransactionState.FAILED;
			transaction.VerificationState = payNext ? eBillingTransactionVerificationState.SUCCESS : eBillingTransactionVerificationState.FAILED;
			transaction.Error = payNext ? null : "The purchase was not paid.";
			if (payNext) purchased.Add(product.ProductIdentifier);
			payNext = false;
			if (DidFinishProductPurchaseEvent != null) DidFinishProductPurchaseEvent(transaction);
		}
	}

	public enum eImageSource
	{
		ALBUM,
		CAMERA,
		BOTH
	}

	public enum ePickImageFinishReason
	{
		SELECTED,
		CANCELLED,
		FAILED
	}

	public class MediaLibrary
	{
		// The image file the host named last; null when none was named.
		public static string PickedFile;

		public void PickImage(eImageSource source, float scaleFactor, Action<ePickImageFinishReason, Texture2D> onCompletion)
		{
			if (PickedFile == null)
			{
				onCompletion(ePickImageFinishReason.CANCELLED, null);
				return;
			}
			byte[] bytes;
			try { bytes = File.ReadAllBytes(PickedFile); }
			catch (Exception) { onCompletion(ePickImageFinishReason.FAILED, null); return; }
			onCompletion(ePickImageFinishReason.SELECTED, new Texture2D(bytes));
		}
	}

	public enum eABAuthorizationStatus
	{
		AUTHORIZED,
		DENIED
	}

	public class AddressBookContact
	{
		public string FirstName;
		public string LastName;
		public string[] EmailIDList = new string[0];
		public string[] PhoneNumberList = new string[0];

		public void GetImageAsync(Action<Texture2D, string> onCompletion)
		{
			onCompletion(null, "no picture");
		}
	}

	public class AddressBook
	{
		public void ReadContacts(Action<eABAuthorizationStatus, AddressBookContact[]> onCompletion)
		{
			string path = Path.Combine(Application.persistentDataPath, "contacts.json");
			AddressBookContact[] contacts = File.Exists(path)
				? JsonConvert.DeserializeObject<AddressBookContact[]>(File.ReadAllText(path))
				: new AddressBookContact[0];
			onCompletion(eABAuthorizationStatus.AUTHORIZED, contacts);
		}
	}
}
