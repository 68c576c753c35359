/*
 * Declares LGMActiveObject, an LGMGameObject subtype that adds no members.
 */
using UnityEngine;
using SELSALIO.Common;

namespace SELSALIO.Game.Common {
    public class LGMActiveObject : LGMGameObject {
	}
}
