namespace SELSALIO.Models
{
	/// <summary>
	/// Prise of a user, kept by id in the storage.
	/// </summary>
	public class LGMPrise : LGMObject
	{
		public LGMUser m_user;

		protected LGMPrise(int id, LGMUser user) : base(id)
		{
			m_user = user;
		}

		public static LGMPrise lgPrise(int id, LGMUser user)
		{
			return new LGMPrise(id, user);
		}
	}
}
