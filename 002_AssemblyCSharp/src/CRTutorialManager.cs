/*
 * A TutorialManager subclass that adds nothing to base initialization.
 */
using UnityEngine;

public class CRTutorialManager : TutorialManager {
    
    public override void Initialize()
    {
        base.Initialize();
    }

}
