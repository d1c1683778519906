/*
 * Base profile component that holds an id, a title and an in-use flag and converts them to and
 * from a SerializeItem. Subclasses extend the virtual methods.
 */
using UnityEngine;

public class PlayerProfile : MonoBehaviour{
    public string id = "PROFILE#";
    public string title = "Profile";
    public bool inUse = false;
    
    public virtual void Initialize(){
        
    }

    public virtual SerializeItem Serialize(){
        
        SerializeItem si = new SerializeItem("PlayerProfile");
        si.AddItem("id", id);
        si.AddItem("title", title);
        si.AddItem("inUse", inUse);

        return si;
    }

    public virtual void Deserialize(SerializeItem serializedData){
        
        // Each read falls back to the field's current value, so keys missing from saved data leave
        // fields unchanged.
        inUse = serializedData.GetItemBoolValue("inUse", inUse);
        title = serializedData.GetItemStringValue("title", title);
        id = serializedData.GetItemStringValue("id", id);
    }
}
