using SELSALIO.Common;
using SELSALIO.Modules;
using SELSALIO.Modules.Storage;

namespace SELSALIO.Models
{
    /// <summary>
    /// A prize of a user, cached by id in the storage as the user's gifts are.
    /// </summary>
    public class LGMPrise : LGMObject
    {
        protected LGMUser m_user;

        protected LGMPrise(int id, LGMUser user)
                : base(id)
        {
            m_user = user;
        }

        public static LGMPrise lgPrise(int id, LGMUser user)
        {
            LGMPrise prise = LGApplication.app().storage().priseFind(id);
            if (prise != null)
            {
                return prise;
            }
            prise = new LGMPrise(id, user);
            user.storage().priseAdd(prise);
            return prise;
        }
    }
}
