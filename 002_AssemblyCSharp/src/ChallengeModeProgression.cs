/*
 * Holds one challenge mode's result and converts it to and from a SerializeItem named
 * "ChallengeItem". On load, each field keeps its current value when its key is missing, so
 * completionTime stays 100000 unless a saved time exists.
 */
using UnityEngine;
using System;

[System.Serializable]
public class ChallengeModeProgression {
	public ChallengeMode challengeMode;
	public bool defeated = false;
	public float completionTime = 100000.0f;

	public SerializeItem Serialize () {
		SerializeItem serializedItem = new SerializeItem("ChallengeItem");
		serializedItem.AddItem("challengeMode", challengeMode);
		serializedItem.AddItem("defeated", defeated);
		serializedItem.AddItem("completionTime", completionTime);
		return serializedItem;
	}

	public void Deserialize (SerializeItem serializedData) {
		challengeMode = serializedData.GetItemEnumValue<ChallengeMode>("challengeMode", challengeMode);
		defeated = serializedData.GetItemBoolValue("defeated", defeated);
		completionTime = serializedData.GetItemFloatValue("completionTime", completionTime);
	}
}
