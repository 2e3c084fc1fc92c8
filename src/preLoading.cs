using UnityEngine;

/// <summary>
/// Unity calls Start once, before this object's first frame update.
/// </summary>
public class preLoading : MonoBehaviour {

    // Use this for initialization
    void Start () {
        Cursor.visible = false;
        DomClient.i();

    }

}
