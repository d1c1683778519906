/*
 * Supplies the prefabs, parent and anchor that CRUnitInfoStep uses for its card and prompt.
 */
using UnityEngine;

public class CRUnitUnlockedTutorialChapter : TutorialChapter {

    public GameObject tapToContinuePrefab;
    public GameObject unitInfoCardPrefab;
    public Transform tapToContinueParent;
    public ScreenAnchor tapToContinueAnchor;

}
