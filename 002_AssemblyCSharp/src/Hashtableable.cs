/*
 * Contract for types that write themselves to and read from a Hashtable.
 */
using UnityEngine;
using System.Collections;

public interface Hashtableable
{
	Hashtable Serialize();
	void Deserialize( Hashtable ht );
}
