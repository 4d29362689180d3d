/*
 * Loads four effect prefabs from Resources at Start, replacing any inspector values for the spark
 * and slash fields. The bullet impact fields are left as assigned, and a field becomes null when
 * its asset is missing or is not a GameObject.
 */
using UnityEngine;

public class Referencer : MonoBehaviour
{

    public GameObject bulletImpact_1;
    public GameObject bulletImpact_2;

    public GameObject bulletSpark_1;
    public GameObject bulletSpark_2;

    public GameObject slash;
    public GameObject fatalSlash;

    // Use this for initialization
    void Start()
    {
        bulletSpark_1 = Resources.Load("BulletSpark_1[Prefab]") as GameObject;
        bulletSpark_2 = Resources.Load("BulletSpark_2[Prefab]") as GameObject;
        slash = Resources.Load("Slash[Prefab]") as GameObject;
        fatalSlash = Resources.Load("FatalSlash[Prefab]") as GameObject;


    }

    // Update is called once per frame
    void Update()
    {

    }
}
