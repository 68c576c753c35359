/*
 * Base for timed transitions. lgStart caches the sibling LGVSceneBlueprint before calling
 * onLgStart, lgUpdate advances time and hands subclasses a progress fraction, and lgStop calls
 * onLgStop.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SELSALIO.Modules.Navigator
{
    public class LGVAnimBase : MonoBehaviour
    {
        
        public delegate void OnAnimFin(int a);
        
        public float curTime = 0;
        
        public float length = 1f;
        
        public OnAnimFin onAnimFin;
        
		protected LGVSceneBlueprint bluePrint;

		
        protected virtual void onLgStart()
        {
        }
        
        protected virtual void onLgStop()
        {
        }
        
        protected virtual void onLgUpdate(float t)
        {
        }


      public void lgStart()
      {  
			bluePrint = GetComponent<LGVSceneBlueprint>();
        	onLgStart();
      }
		
	  public void lgStop()
      {
        onLgStop();
      }
      
      public bool lgUpdate(float dt)
      {
          // Not clamped and not reset by lgStart: with length 1 and three steps of 0.4, t is 1.2
          // and true is returned.
          curTime += dt;
          float t = curTime/length;
          onLgUpdate(t);
          if(t >=1)
          {
            return true;
          }
          return false;
      }
    }
}
