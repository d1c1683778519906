/*
 * Contract for types that expose their data as a Hashtable, one way.
 */
using System.Collections;


public interface IHashable
{
	Hashtable GetHashtable();
}
