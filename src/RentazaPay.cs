/*
 * Payment entry point whose Purchase only logs an error and whose status always reports Disabled.
 */
using UnityEngine;


public class RentazaPay : MonoBehaviour
{
	public static void Purchase()
	{
		Debug.LogError("Tried launching Apple Pay process on non-iOS device");
	}

	public enum Status
	{
		EnabledWithCreditCard,
		EnabledWithoutCreditCard,
		Disabled
	}

	public static Status applePayEnabled
	{
		get { return Status.Disabled; }
	}
}
