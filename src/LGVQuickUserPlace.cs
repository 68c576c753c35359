/*
 * Shows one seat's relation and rating badges. onAwake instantiates each badge prefab into its
 * anchor when it isn't already set and then hides both, and setUser shows and fills them from the
 * seated user or hides them for an empty seat.
 */
using UnityEngine;
using SELSALIO.Models;
using SELSALIO.Modules;
using SELSALIO.Common;
using UnityEngine.Purchasing;

public class LGVQuickUserPlace : LGVObject
{
  protected LGVRelation  m_relation;
  [SerializeField] protected RectTransform m_relationPlace; 
  [SerializeField] protected LGVObject m_relationPrefab;
  
  protected LGVRating  m_rating;
  [SerializeField] protected RectTransform m_ratingPlace;
  [SerializeField] protected LGVObject m_ratingPrefab;

  public LGVQuickUserPlace()
  {
  }

  protected override void onAwake()
  {
    if(m_relation == null && m_relationPlace != null && m_relationPrefab != null)
    {
      GameObject r = m_relationPrefab.instantiate();
      r.transform.SetParent(m_relationPlace,false);
      m_relation = r.GetComponent<LGVRelation>();
    }
    
    if(m_rating == null && m_ratingPlace!= null && m_ratingPrefab != null)
    {
      GameObject r = m_ratingPrefab.instantiate();
      r.transform.SetParent(m_ratingPlace,false);
      m_rating = r.GetComponent<LGVRating>();
    }

    // Both badges start hidden until setUser receives a user.
    m_relation.gameObject.SetActive(false);
    m_rating.gameObject.SetActive(false);
  }
  
  public void setUser(LGMUser user, bool brut = false)
  {
  
    // A null user marks an empty seat, so both badges are hidden and nothing else changes.
    if(user == null)
    {
      m_relation.gameObject.SetActive(false);
      m_rating.gameObject.SetActive(false);
      return;
    }


    m_relation.gameObject.SetActive(true);
    m_rating.gameObject.SetActive(true);

    m_relation.setRelation(user.m_relation,user.m_ignore);
    // Relation gets the user's relation and ignore flag; rating gets the star level.
    m_rating.setRating(user.levelStar());
  }
  
}
