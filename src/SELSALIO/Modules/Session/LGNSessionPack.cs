/*
 * Empty LGObject subclass whose only constructor calls the base constructor.
 */
using UnityEngine;


using SELSALIO.Common;
using SELSALIO.Common.Events;

namespace SELSALIO.Modules.Session 
{
	public class LGNSessionPack : LGObject 
	{
		public LGNSessionPack() : base() {}
	} 
} 
