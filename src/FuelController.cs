/*
 * A behaviour whose Start and Update contain no code at all.
 */
using UnityEngine;

public class FuelController : MonoBehaviour {
    void Start()
    {

    }

    void Update () {
		
	}
}
