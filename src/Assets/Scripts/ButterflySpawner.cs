/*
 * Spawns up to m_spawnQuantity randomly chosen prefabs as children of this object, waiting a fresh
 * random delay between the minimum and maximum interval before each one. A quantity of zero spawns
 * nothing.
 */
using System.Collections.Generic;
using UnityEngine;

public class ButterflySpawner : MonoBehaviour {
	
	public List<GameObject> m_prefabs;
	public float m_minimumSpawnInterval;
	public float m_maximumSpawnInterval = 1;
	public int m_spawnQuantity = 0;

	private float m_spawnAge = 0;
	private float m_spawnDelay = 0;
	private int m_spawnCount = 0;
	
	void Start() {
		m_spawnDelay = Random.Range(m_minimumSpawnInterval, m_maximumSpawnInterval);
	}
	
	void Update () {
		m_spawnAge += Time.deltaTime;
		if (m_spawnQuantity != 0 && m_spawnCount < m_spawnQuantity) {
			if (m_spawnAge >= m_spawnDelay) {
				m_spawnCount++;
				// Random.Range with ints excludes the maximum, so any index in the list can be
				// picked. The list must not be empty.
				GameObject butterFly = Instantiate(m_prefabs[Random.Range(0, m_prefabs.Count)]) as GameObject;
				butterFly.transform.parent = this.gameObject.transform;
				m_spawnDelay = Random.Range(m_minimumSpawnInterval, m_maximumSpawnInterval);
				m_spawnAge = 0;
			}
		}
	}
}
