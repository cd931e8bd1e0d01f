using UnityEngine;

public partial class ManaCount : MonoBehaviour {

    public GameObject PointLabelPrefab;

    // Use this for initialization
    void Start () {
    }

    // Update is called once per frame
    void Update () {
        
    }

    public void AddEffect(int point) {

        GameObject effect = Instantiate (PointLabelPrefab);                
        effect.transform.SetParent (gameObject.transform);
        effect.GetComponent<PointLabelEffect> ().SetEffect (point);
    }

}
