/*
 * Defines a Nardi convention view that adds nothing to its LGVGameConvention base.
 */
using UnityEngine;

using SELSALIO.Common;

using SELSALIO.Game.Common.Convention;

namespace SELSALIO.Game.Nardi.Convention
{
	public class LGVNardiConvention : LGVGameConvention
	{

	}

}
