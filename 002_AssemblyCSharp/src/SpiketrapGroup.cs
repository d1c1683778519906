/*
 * Shares one set of timing and damage values across several spike traps. Start initializes each
 * trap with these values, and StartSpikeTrapGroup then sets them all running. StartSpikeTrapGroup
 * should come after Start, because Initialize records the positions the spikes move between.
 */
using System.Collections.Generic;
using UnityEngine;
public class SpiketrapGroup : MonoBehaviour
{
	public List<Spiketrap> spiketrapsInGroup;

	public float spikeUpTime = 1f;

	public float spikeDownTime = 10f;

	public float spikeDamage = 50f;

	public float spikeStartDelay = 3f;

	public void StartSpikeTrapGroup()
	{
		foreach (Spiketrap spikeTrap in this.spiketrapsInGroup)
		{
			spikeTrap.StartSpikes();
		}
	}

	private void Start()
	{
		foreach (Spiketrap spikeTrap in this.spiketrapsInGroup)
		{
			spikeTrap.Initialize(this.spikeUpTime, this.spikeDownTime, this.spikeDamage, this.spikeStartDelay);
		}
	}
}
