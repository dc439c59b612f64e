/*
 * Keeps reusable pools of fuel pickups and explosion effects under this object. Awake pre-creates
 * maxCountBlocks of each, and the pools grow on demand while canInstantiate is true. FillSection
 * places one fuel on a randomised grid relative to a section and parents it there. FuelAccess and
 * EraseFuelFromSection return fuel by reparenting it here and deactivating it, and FuelAccess also
 * shows a pooled explosion. Other scripts reach this through the static instance, so Awake must
 * run before they call in.
 */
using System.Collections.Generic;
using UnityEngine;

public class FuelManager:MonoBehaviour
{
	public static FuelManager instance;

	public GameObject fuel;
	public GameObject fuelExsplosion;

	List<GameObject> pooledFuels;
	List<GameObject> pooledFuelExplosions;
	Transform parentFuel;

	public int maxCountBlocks = 20;
	public bool canInstantiate = true;

	float[] zPoss = {
		-17f, 16f, 49f
	};
	float[] xPoss = {
		-45f,
		-33.75f,
		-22.5f,
		-11.25f,
		0f,
		11.25f,
		22.5f,
		33.75f,
		45f
	};
	float yPos = 0.75f;

	void Awake()
	{
		instance = this;

		parentFuel = this.gameObject.GetComponent<Transform>();

		pooledFuels = new List<GameObject>();
		pooledFuelExplosions = new List<GameObject>();
		for(int i = 0; i < maxCountBlocks; i++)
		{
			GameObject F = GameObject.Instantiate(fuel);
			F.GetComponent<Transform>()
				.SetParent(parentFuel);
			F.SetActive(false);
			pooledFuels.Add(F);

			GameObject FE = GameObject.Instantiate(fuelExsplosion);
			FE.GetComponent<Transform>()
				.SetParent(parentFuel);
			FE.SetActive(false);
			pooledFuelExplosions.Add(FE);
		}
	}

	/// <summary>
	/// Reuses the first inactive pooled fuel, moved to pos and rot and then activated. It returns
	/// null only when every pooled fuel is active and canInstantiate is false.
	/// </summary>
	public GameObject GetFuel(Vector3 pos, Quaternion rot)
	{
		for(int i = 0; i < pooledFuels.Count; i++)
		{
			if(pooledFuels[i].activeInHierarchy == false)
			{
				Transform t = pooledFuels[i].GetComponent<Transform>();
				t.position = pos;
				t.rotation = rot;
				pooledFuels[i].SetActive(true);
				return pooledFuels[i];
			}
		}

		// Objects made here join the pool, so they are reused once handed back.
		if(canInstantiate)
		{
			GameObject G = GameObject.Instantiate(fuel, pos, rot);
			G.SetActive(true);
			pooledFuels.Add(G);
			return G;
		}

		return null;
	}

	public GameObject GetFuelExplosion(Vector3 pos, Quaternion rot)
	{
		for(int i = 0; i < pooledFuelExplosions.Count; i++)
		{
			if(pooledFuelExplosions[i].activeInHierarchy == false)
			{
				Transform t = pooledFuelExplosions[i].GetComponent<Transform>();
				t.position = pos;
				t.rotation = rot;
				pooledFuelExplosions[i].SetActive(true);
				return pooledFuelExplosions[i];
			}
		}

		if(canInstantiate)
		{
			GameObject G = GameObject.Instantiate(fuelExsplosion, pos, rot);
			G.SetActive(true);
			pooledFuelExplosions.Add(G);
			return G;
		}

		return null;
	}

	public void FuelAccess(Transform fuelTransform)
	{
		fuelTransform.SetParent(parentFuel);
		fuelTransform.gameObject.SetActive(false);

		GameObject fuelExp = GetFuelExplosion(fuelTransform.position, fuelTransform.rotation);
		if(fuelExp == null)return;
		fuelExp.GetComponent<Killer>().Kill(2f, parentFuel);
	}

	public bool FillSection(Transform section)//Section Transform
	{
		// Chooses one of three rows, jittered by up to 3 units either way, so row 16 yields a z
		// between 13 and 19.
		float z = zPoss[UnityEngine.Random.Range(0, zPoss.Length)] + UnityEngine.Random.Range(-3f, 3f);
		// Makes up to nine tries at random columns, which may repeat. A spot is skipped when the
		// sphere overlaps more than one collider. The first free spot gets the fuel.
		for(int i = 0; i < xPoss.Length; i++)
		{
			float x = xPoss[UnityEngine.Random.Range(0, xPoss.Length)];
			Vector3 pos = new Vector3(x, yPos, z) + section.position;
			Collider[] cols = UnityEngine.Physics.OverlapSphere(pos, 0.25f);
			if(cols.Length > 1)continue;
			GameObject fuel = GetFuel(pos, Quaternion.identity);
			if(fuel == null)return false;
			fuel.GetComponent<Transform>().SetParent(section);
			return true;
		}
		return false;
	}

	public void EraseFuelFromSection(Transform section)
	{
		// Matching children are gathered first because reparenting them inside this loop would
		// shift child indices.
		List<Transform> fuels = new List<Transform>();
		for(int i = 0, n = section.childCount; i < n; i++)
		{
			if(section.GetChild(i).CompareTag("Fuel"))
			{
				fuels.Add(section.GetChild(i));
			}
		}
		for(int i = 0; i < fuels.Count; i++)
		{
			fuels[i].SetParent(parentFuel);
			fuels[i].gameObject.SetActive(false);
		}
	}

	void Update()
	{
		
	}
}
