/*
 * Spawns items and enemies on timers around the world origin while the game is unpaused and the
 * player is alive: items every itemAliveTime seconds on a ring of radius 10–14, enemies every
 * genAliveTime seconds at radius 30–39, facing the player and already recognizing it.
 */
using UnityEngine;

public class Inf : MonoBehaviour {
    public float genAliveTime;
    HPLCounter genInterval = new HPLCounter();
    GameObject target;
    PlayerControl pCon;
    public GameObject[] prefabs;
    public GameObject[] itemPrefabs;
    public float itemAliveTime;
    HPLCounter itemInterval = new HPLCounter();
    Pausable pausable;

	// Use this for initialization
	void Start () {
        genInterval.aliveTime = genAliveTime;
        target = GameObject.Find("Player");
        pCon = target.GetComponentInChildren<PlayerControl>();
        itemInterval.aliveTime = itemAliveTime;

        pausable = GameObject.Find("/StageInfo").GetComponentInChildren<Pausable>();
    }
    Vector3 getRandomCircleArea(Vector3 center, float radius)
    {
        // A random whole-degree yaw applied to forward gives a point on the horizontal circle of
        // that radius around center.
        Vector3 dir = Quaternion.Euler(0, Random.Range(0, 360), 0) * Vector3.forward;
        dir.Normalize();
        dir *= radius;
        dir += center;

        return dir;
    }
	// Update is called once per frame
	void Update () {
        if (pausable.stopTime) return;

        if (!pCon.alive) return;

        if (itemInterval.step(1))
        {
            itemInterval.reset();
            int nIndex = Random.Range(0, itemPrefabs.Length);
            // Integer Random.Range excludes the upper bound, so r is 10 to 14.
            float r = 10 + Random.Range(0,5);
            Vector3 v = getRandomCircleArea(Vector3.zero, r);
            v.y = 1.0f;
            Instantiate(itemPrefabs[nIndex], v, Quaternion.identity);
        }

	    if(genInterval.step(1))
        {
            genInterval.reset();
            int nIndex = Random.Range(0, prefabs.Length);
            float r = 30 + Random.Range(0, 10);
            Vector3 v = getRandomCircleArea(Vector3.zero, r);
            v.y = 1.0f;
            GameObject go = (GameObject)Instantiate(prefabs[nIndex], v, Quaternion.identity);
            go.transform.LookAt(target.transform);
            EnemyController ec = go.GetComponentInChildren<EnemyController>();
            // Preset recognition and a huge recogDistance make spawned enemies hunt the player at
            // once.
            ec.recog = true;
            ec.recogDistance = 9000;
        }
	}
}
