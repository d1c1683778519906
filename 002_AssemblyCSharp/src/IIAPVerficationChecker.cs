/*
 * Apple checks take Base64 receipt data; Google Play checks take signed data plus signature.
 */
using System;


public interface IIAPVerficationChecker
{
	void VerifyApple( string rawReceiptDataBase64Encoded, Action<VerificationStatus> doneCallback );
	void VerifyGooglePlay( string signedData, string signature, Action<VerificationStatus> doneCallback );
}
