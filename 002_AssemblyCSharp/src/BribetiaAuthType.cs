/*
 * Lists the ways an account can sign in, with fixed numeric values.
 */
using UnityEngine;

public enum BribetiaAuthType
{
	AppInstallId = 0,
	UsernamePassword = 1,
	Facebook = 2,
	Unknown = 3
}
