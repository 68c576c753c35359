using UnityEngine;
using SELSALIO.Game.Common.Card;
using SELSALIO.Common.Events;

/// <summary>
/// Field subclass that adds no behaviour of its own.
/// </summary>
public class LGVCardFieldRound : LGVCardField
{
	// Use this for initialization
	void Start ()
    {
	
	}
	
	// Update is called once per frame
	void Update ()
    {
	
	}
    
}
