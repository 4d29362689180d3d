using UnityEngine;

public class ObjectSpawner : MonoBehaviour {
	
	
	GameObject temporaryObjectsAccumulator;
	
	
	
	private void Start()
	{
		temporaryObjectsAccumulator = GameObject.Find ("TemporaryObjectsAccumulator");
	}
	

	
	public void Spawn(GameObject GO)
	{
		GameObject newGO = Instantiate (GO);
		newGO.transform.position = transform.position;
		//Put once created game objects in the temporaryObjectsAccumulator
		newGO.transform.parent = temporaryObjectsAccumulator.transform;
	}

	public void SpawnAsChild(GameObject GO)
	{
		GameObject newGO = Instantiate (GO);
		newGO.transform.position = transform.position;
		newGO.transform.parent = transform;
	}

	public GameObject SpawnAsChild_Returns(GameObject GO)
	{
		//Same as SpawnAsChild but returns the new game object (I added it in case I needed to add components after spawning)
		GameObject newGO = Instantiate (GO);
		newGO.transform.position = transform.position;
		newGO.transform.parent = transform;
		return newGO;
	}
}
