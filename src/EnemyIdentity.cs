using UnityEngine;

public class EnemyIdentity : MonoBehaviour {

    /// <summary>
    /// Attach this script to an enemy to give it identity responsibilities.
    /// </summary>

    #region Variables
    private int ID;

    // used to asign IDs
    private static int instantiatedEnemies = 0;

    [Header("Basic Settings")]
    [Space(10)]
    public int maxHealth;
    public int contactDamage;

    [Header("Harmful Destruction Settings")]
    [Space(10)]
    public bool harmfulDestruction;
    public int harmfulDestructionDamage;
    public float harmfulDestructionRadius;
    #endregion

    void Start () {

        #region Maintain auto-incremented ID
        instantiatedEnemies++;
        ID = instantiatedEnemies;
        #endregion
    }


    public int GetID()
    {
        return ID;
    }

    public void SetContactDamage(int requested_contactDamage)
    {
        contactDamage = requested_contactDamage;
    }

}
