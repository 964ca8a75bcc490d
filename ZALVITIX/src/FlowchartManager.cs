using UnityEngine;
using Fungus;
using ALDELIX;

/// <summary>
/// 每个章节（剧本）对应一个Flowchart
/// </summary>
public class FlowchartManager : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
        // The chapter starts as soon as the scene loads. The Flowchart must be on this same
        // GameObject.
        Flowchart flowchart = transform.GetComponent<Flowchart>();
        PlayerManager.Instance.PlayFromTheBeginning(flowchart);
    }

    // Update is called once per frame
    void Update()
    {
    }
}
