/*
 * Picks an adapter for a game name: null for offline games, a casino adapter for casino games,
 * otherwise the standard adapter.
 */
using UnityEngine;
using SELSALIO.Common;

// create the correct adapter based upon the game name
namespace SELSALIO.Game{
    public class LGAdapterCreator:LGObject{ 
		public static ILGAdapter adapter(string gameName){
		    // The offline check runs first, so a game that is both offline and casino still
		    // returns null.
		    if(ObriVio.isOfflineGame(gameName)){
		        return null;
		    }
		    
		    if(ObriVio.isCasinoGame(gameName)){
		        return new LGAdapterCasino(gameName);
		    } 
		             
		    return new LGAdapterStandard(gameName);                         
		}         
	}   	               
}
