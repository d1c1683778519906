using System;
using System.Reflection;

// Make a RSA class my self, because of restrictions in mono
// http://stackoverflow.com/questions/2008460/generate-authurl-for-twitter-with-unity3d/2234304#2234304
internal class RSA {
	public static void SimpleParseASN1(string publicKey, ref byte[] modulus, ref byte[] exponent) {
		// We cannot depend on the System.Security.Cryptography.RSAParameters, since we are child of Mono

		// Convert the Base64 to byte[]
		byte[] keyBytes = Convert.FromBase64String(publicKey);

		// Get the ASN1 type through reflection from the Mono.Security.dll
		Type asn1Type = Type.GetType("Mono.Security.ASN1");
		// Reflection lets this compile without a direct reference to the ASN1 type.
		ConstructorInfo asn1TypeConstructor = asn1Type.GetConstructor( new Type[] {typeof(byte[])} );
		PropertyInfo valueProperty = asn1Type.GetProperty("Value");
		PropertyInfo indexerProperty = asn1Type.GetProperty("Item");

		// Build the ASN1 objects
		object asn1KeyObject = asn1TypeConstructor.Invoke(new object[] { keyBytes } );
		// Element 1 of the outer sequence holds the key bits. Its first content byte counts unused
		// bits and is dropped before parsing again.
		object asn1ObjectValueElement = indexerProperty.GetValue(asn1KeyObject, new object[] { 1 } );
		byte[] derBytes2 = (byte[])valueProperty.GetValue(asn1ObjectValueElement, null);

		// Copy the new byte[] back, so we can reuse the reflection from before
		byte[] derBytes = new byte[derBytes2.Length - 1];
		Array.Copy (derBytes2, 1, derBytes, 0, derBytes2.Length-1);

		asn1KeyObject = asn1TypeConstructor.Invoke(new object[] { derBytes } );
		object asn1ObjectValueZero = indexerProperty.GetValue(asn1KeyObject, new object[] { 0 } );
		object asn1ObjectValueOne = indexerProperty.GetValue(asn1KeyObject, new object[] { 1 } );

		// Element 0 of the inner sequence is the modulus and element 1 the exponent. Both are raw
		// integer bytes, so a leading zero byte may remain.
		modulus = (byte[])valueProperty.GetValue(asn1ObjectValueZero, null);
		exponent = (byte[])valueProperty.GetValue(asn1ObjectValueOne, null);
	}
}
