using ALDELIX;
using UnityEngine;

/// <summary>
/// Empty component with no behaviour.
/// </summary>
public class EditorGameManager : MonoBehaviour {

    // Use this for initialization
    void Start () {
		
	}

}
