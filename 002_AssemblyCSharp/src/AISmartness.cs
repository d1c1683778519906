/*
 * Three AI smartness levels: Low 0, Medium 1, High 2.
 */
using UnityEngine;


public enum AISmartness
{
	Low,
	Medium,
	High
}
