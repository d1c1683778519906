/*
 * Holds a verification result: whether it was valid, plus an error message.
 */
using UnityEngine;

public class VerificationStatus
{
	public bool valid;
	public string errorMessage;

	public VerificationStatus(bool valid, string errorMessage)
	{
		this.valid = valid;
		this.errorMessage = errorMessage;
	}
}
