/*
 * Base for AI behaviour-tree actions, holding their player, brain and cooldown length.
 */
using UnityEngine;

public class CRBTAction : BTAction {
    protected Player _player;
    protected AIBrain _brain;
    protected float _cooldown = 1f;
    
	public CRBTAction() {
	}
    
    protected void SendDebug(string key, string msg) {
    }
}
