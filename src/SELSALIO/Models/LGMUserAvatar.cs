/*
 * An empty model type deriving from LGMObject, with only a parameterless constructor.
 */
using SELSALIO.Common;

namespace SELSALIO.Models
{
	public class LGMUserAvatar : LGMObject
   {
   
      public LGMUserAvatar()
      {
      
      }

   }
}
