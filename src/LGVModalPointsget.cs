using UnityEngine;

// LGVModalPointsget

public class LGVModalPointsget : MonoBehaviour
{
	//Use this for initialization
	void Start()
	{

	}//Start

	//Update is called once per frame
	void Update()
	{

	}//Update


}
