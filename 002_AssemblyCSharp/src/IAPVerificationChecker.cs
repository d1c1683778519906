/*
 * Sends store receipts to a verification server. Each store method packs its fields and a "type"
 * tag into a Hashtable, and Verify posts it as JSON to host plus endpoint through
 * BribetiaHTTP.Current. The callback reports success whenever verification is disabled or the HTTP
 * layer reports no error.
 */
using System;
using UnityEngine;
using System.Collections;

public class IAPVerificationChecker : IIAPVerficationChecker
{
	private string _verificationHost;
	private string _verificationEndPoint;
	private bool _useVerification = true;

	public IAPVerificationChecker(bool useVerification, string verificationHost, string verificationEndPoint)
	{
		_useVerification = useVerification;
		_verificationHost = verificationHost;
		_verificationEndPoint = verificationEndPoint;
	}

	public void VerifyApple(string rawReceiptDataBase64Encoded, Action<VerificationStatus> doneCallback)
	{
		Hashtable ht = new Hashtable();
		ht.Add("receipt", rawReceiptDataBase64Encoded);
		ht.Add("type", "itunesstore");

		Verify(ht, doneCallback);
	}

	public void VerifyGooglePlay(string signedData, string signature, Action<VerificationStatus> doneCallback) {
		Hashtable ht = new Hashtable();
		ht.Add("signedData", signedData);
		ht.Add("signature", signature);
		ht.Add("type", "googleplay");

		Verify(ht, doneCallback);
	}

	private void Verify(Hashtable ht, Action<VerificationStatus> doneCallback) {
		if (_useVerification) {
			if (BribetiaHTTP.Current != null) {
				BribetiaHTTP.Current.Post(_verificationHost + _verificationEndPoint, MiniJSON.jsonEncode(ht), delegate(BribetiaHTTPError error, HTTP.Response response) {
					// Only the transport error is checked; the response body is not read, so any
					// error-free reply counts as verified.
					if (error != null)
					{
						doneCallback(new VerificationStatus(false, error.message));
					}
					else
					{
						doneCallback(new VerificationStatus(true, null));
					}
				});
			} else {
				// Without the HTTP singleton the request fails at once with a message and no post
				// is attempted.
				VerificationStatus status = new VerificationStatus(false, "No BribetiaHTTP set up! Make sure you have a BribetiaHTTP script in your scene!");
				doneCallback(status);
			}
		} else {
			doneCallback(new VerificationStatus(true, null));
		}
	}
}
