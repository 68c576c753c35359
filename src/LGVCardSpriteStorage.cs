/*
 * Keeps the card sprite sets and view prefabs assigned in the inspector. The instance that ran
 * awake last is published through the static current property, which the trash, trick and trump
 * views use to instantiate their prefabs. Awake turns each sprite array into a dictionary keyed by
 * the lowercased sprite name.
 */
using UnityEngine;
using System.Collections.Generic;
using SELSALIO.Common.Events;
using SELSALIO.Game.Common.Convention;
using SELSALIO.Game.Common.Modal;
using SELSALIO.Common;
using SELSALIO.Modules.Prefab;

public class LGVCardSpriteStorage : LGModule
{
	public DeviceSpecificSpriteBase cardBG;
	public DeviceSpecificSpriteBase[] cardCenters;
	public DeviceSpecificSpriteBase[] cardNames;
	public DeviceSpecificSpriteBase[] cardSuits;

	public Dictionary<string, DeviceSpecificSpriteBase> m_cardCenters;
	public Dictionary<string, DeviceSpecificSpriteBase> m_cardNames;
	public Dictionary<string, DeviceSpecificSpriteBase> m_cardSuits;
	
	public LGVObject CardPrefab;
	
	public LGVObject DeckPrefab;
	
	public LGVObject CardTrumpPrefab;
	
	public LGVObject TrashPrefab;
	
	public LGVObject TrickPrefab;

	public LGVObject FieldPrefab;
	
	public LGVObject FieldRoundPrefab;
	
	public LGVObject FieldActivePrefab;
	
	public LGVObject HandFanPrefab;

	public LGVObject HandLinePrefab;
	
	public LGVObject HandActivePrefab;
	
	static LGVCardSpriteStorage m_current;
	/// <summary>
	/// Null until some instance runs awake; a later awake overwrites it.
	/// </summary>
	public static LGVCardSpriteStorage current { get { return m_current; }}
	
	public override void awake() {
		m_current = this;

		m_cardCenters = new Dictionary<string, DeviceSpecificSpriteBase>();
		foreach( DeviceSpecificSpriteBase d in cardCenters ) {
			// Add throws on a repeated key, so sprites named "Ace" and "ace" in one array stop the
			// loop; the other two dictionaries follow the same rule.
			m_cardCenters.Add(d.name.ToLower(), d);
		}

		m_cardNames = new Dictionary<string, DeviceSpecificSpriteBase>();
		foreach( DeviceSpecificSpriteBase d in cardNames ) {
			m_cardNames.Add(d.name.ToLower(), d);
		}

		m_cardSuits = new Dictionary<string, DeviceSpecificSpriteBase>();
		foreach( DeviceSpecificSpriteBase d in cardSuits ) {
			m_cardSuits.Add(d.name.ToLower(), d);
		}
	}
}
