/*
 * Wraps Facebook and VK login through the Facebook Unity SDK and a VK Unity plugin, and keeps the
 * current tokens in static fields shared by all instances. start must run first: it hooks the VK
 * LoggedIn event, initialises or activates the Facebook SDK and takes still-valid tokens from each
 * SDK. The auth methods report a result by sending eventSocialAuth plus a network event, with 0
 * for success and 1 for failure, either at once or from the SDK callbacks. start and the auth,
 * share and exit methods first check the project name with isAvailable, and they return or report
 * failure when it does not match.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Facebook.Unity;

using com.playGenesis.VkUnityPlugin;

using SELSALIO.Common;
using SELSALIO.Common.Events;

namespace SELSALIO.Common
{
	public class LGSocial : LGObject
	{
		#region Constructor C#
		
		public LGSocial()
		{
		}
		
		#endregion

		#region Helper C#
		
		/// <summary>
		/// Case-sensitive substring match against a fixed list of fragments, so a name containing
		/// any of them anywhere passes; a null name throws from String.Contains.
		/// </summary>
		public static bool isAvailable(String name)
		{
			if(name.Contains("test"))
				return true;
	
			if(name.Contains("club"))
				return true;
			
			if(name.Contains("lg"))
				return true;

			if(name.Contains("cards"))
				return true;
			
			if(name.Contains("bridge"))
				return true;

			if(name.Contains("bura"))
				return true;
			
			if(name.Contains("debertz"))
				return true;
			
			if(name.Contains("devatka"))
				return true;

			if(name.Contains("domino"))
				return true;

			if(name.Contains("durak"))
				return true;

			if(name.Contains("joker"))
				return true;
			
			if(name.Contains("nardi"))
				return true;

			if(name.Contains("poker"))
				return true;
			
			if(name.Contains("pref"))
				return true;
			
			if(name.Contains("shahmati"))
				return true;
			
			if(name.Contains("shashki"))
				return true;

			if(name.Contains("tysacha"))
				return true;

			return false;
		}
		
		/// <summary>
		/// Codes stored in g_social1 for the network used by the last auth or share call;
		/// resetSocial sets it back to 0.
		/// </summary>
		public static int LG_SOCIAL_FB = 1;
		public static int LG_SOCIAL_VK = 2;
		public static int LG_SOCIAL_OK = 3;
		public static int LG_SOCIAL_TW = 4;

		#endregion

		#region Event C#

		public static String eventSocialAuth   = "/event/social/auth";
		public static String eventSocialAuthFB = "/event/social/auth/fb";
		public static String eventSocialAuthOK = "/event/social/auth/ok";
		public static String eventSocialAuthVK = "/event/social/auth/vk";
		
		public static String eventSocialPost   = "/event/social/post";
		public static String eventSocialPostFB = "/event/social/post/fb";
		public static String eventSocialPostOK = "/event/social/post/ok";
		public static String eventSocialPostVK = "/event/social/post/vk";

		#endregion

		#region Variable C#
		
		public int g_social1;
		
		public static List<String> FBScope;
		public static AccessToken  FBToken;
		
		public static String VKScope;
		public static VKToken VKToken;
		
		public static String OKScope;
		public static String OKToken;
		public static String OKRefresh;
		public static String OKAppKey;
		
		public static String TWScope;
		public static String TWToken;

		protected com.playGenesis.VkUnityPlugin.Downloader m_vkDownloader;
		protected VkApi m_vkApi;
		protected VkSettings m_vkSettings;
		
		/// <summary>
		/// authVK and authOK set it; authFB, shareVK and the callbacks clear it. vkSdkLoggedIn uses
		/// it to choose between sending auth events and calling shareVK.
		/// </summary>
		protected bool m_isGlobalAuth;
		
		protected LGData m_dataFB;
		protected LGData m_dataVK;
		protected LGData m_dataOK;
		protected LGData m_dataTW;

		#endregion

		#region Main C#
		
		public void start()
		{
			if(!isAvailable(LGConfig.projectNameByProject(LGVRoot.current.ProjectName)))
				return;

			m_vkApi = VkApi.VkApiInstance;
			m_vkSettings = VkApi.VkSetts;
			
			// Each call to start adds another handler, so vkSdkLoggedIn runs once per start call
			// on every VK login.
			m_vkApi.LoggedIn += () => vkSdkLoggedIn();

			// A token from the plugin is taken only if it is reported valid; otherwise VKToken
			// keeps its earlier static value.
			if(VkApi.CurrentToken != null && VKToken.IsValidToken(VkApi.CurrentToken))
				VKToken = VkApi.CurrentToken;
			
			FBScope = new List<String>(){"public_profile"};
			if(!FB.IsInitialized) 
			{
				FB.Init(FBInitCallback, FBOnHideUnity);
			}
			else
			{
				FB.ActivateApp();
			}

			// The Facebook token is kept only if its expiry is later than local DateTime.Now.
			if(AccessToken.CurrentAccessToken != null && AccessToken.CurrentAccessToken.ExpirationTime > DateTime.Now)
			{
				FBToken = AccessToken.CurrentAccessToken;
			}
		}
		
		#region FB C#

		public void authFB()
		{
			if(!isAvailable(LGConfig.projectNameByProject(LGVRoot.current.ProjectName)))
			{
				eventSend(eventSocialAuth, this, 1);
				eventSend(eventSocialAuthFB, this, 1);

				return;
			}

			g_social1 = LGSocial.LG_SOCIAL_FB;
			
			m_isGlobalAuth = false;

			// A cached token reports success at once, with no SDK login; otherwise FBAuthCallback
			// reports the result.
			if(FBToken != null)
			{
				eventSend(eventSocialAuth, this, 0);
				eventSend(eventSocialAuthFB, this, 0);
				
				logMsg("FB ID " + idFB());
				
				return;
			}

			FB.LogInWithReadPermissions(FBScope, FBAuthCallback);
		}
		
		#endregion

		#region VK C#

		public void authVK()
		{
			if(!isAvailable(LGConfig.projectNameByProject(LGVRoot.current.ProjectName)))
			{
				eventSend(eventSocialAuth, this, 1);
				eventSend(eventSocialAuthVK, this, 1);
				
				return;
			}

			g_social1 = LGSocial.LG_SOCIAL_VK;
			
			m_isGlobalAuth = true;

			// A cached token goes straight to vkSdkLoggedIn, which still checks the plugin's login
			// state and the token's remaining lifetime.
			if(VKToken != null)
			{
				vkSdkLoggedIn();
				
				return;
			}

			m_vkApi.Login();
		}
		
		#endregion

		#region OK C#
		
		public void authOK()
		{
			if(!isAvailable(LGConfig.projectNameByProject(LGVRoot.current.ProjectName)))
			{
				eventSend(eventSocialAuth, this, 1);
				eventSend(eventSocialAuthVK, this, 1);
				
				return;
			}

			g_social1 = LGSocial.LG_SOCIAL_VK;
			
			m_isGlobalAuth = true;
		}
		
		#endregion

		#region ACCESS TOKEN C#
		
		/// <summary>
		/// The token and id getters return an empty string, not null, when no token is cached; the
		/// OK getters return an empty string in every case.
		/// </summary>
		public String tokenFB()
		{
			if(FBToken != null)
				return FBToken.TokenString;

			return String.Empty;
		}
		
		public String tokenVK()
		{
			if(VKToken != null)
				return VKToken.access_token;

			return String.Empty;
		}
		
		public String tokenOK()
		{
			return String.Empty;
		}

		#endregion
		
		#region ACCESS ID C#
		
		public String idFB()
		{
			if(FBToken != null)
				return FBToken.UserId;
			
			return String.Empty;
		}
		
		public String idVK()
		{
			if(VKToken != null)
				return VKToken.user_id;
			
			return String.Empty;
		}
		
		public String idOK()
		{
			return String.Empty;
		}
		
		#endregion
		
		#region AUTH C#
		
		public bool isAuthFB()
		{
			if (FBToken != null)
			{
				// Expiry is compared with local time, not UTC.
				return FBToken.ExpirationTime > DateTime.Now;
			}
			
			return false;
		}

		public bool isAuthVK()
		{
			if (VKToken != null)
				return VKToken.IsValidToken(VKToken);
			
			return false;
		}
		
		public bool isAuthOK()
		{
			return false;
		}

		public void resetSocial()
		{
			g_social1
			= 0;
		}
		
		/// <summary>
		/// Both the static token and the SDK's current token are cleared, so a later start does not
		/// pick up the old token again.
		/// </summary>
		public void exitFB()
		{
			FBToken = null;
			AccessToken.CurrentAccessToken = null;
			
			if(FB.IsLoggedIn)
				FB.LogOut();
		}
		
		public void exitVK()
		{
			VKToken = null;
		
			if(m_vkApi.IsUserLoggedIn)
				m_vkApi.Logout();
			
			// revoke stays true until vkSdkLoggedIn completes a login and sets it back to false.
			m_vkSettings.revoke = true;
		}
		
		public void exitOK()
		{
		}
		
		public void exit()
		{
			if(!isAvailable(LGConfig.projectNameByProject(LGVRoot.current.ProjectName)))
				return;

			exitFB();
			exitVK();
			exitOK();
		}
		
		#endregion

		#region POST C#
		
		public void shareVK()
		{
			if(!isAvailable(LGConfig.projectNameByProject(LGVRoot.current.ProjectName)))
				return;

			g_social1 = LGSocial.LG_SOCIAL_VK;
			
			// Without a logged-in user this only clears m_isGlobalAuth, so the next vkSdkLoggedIn
			// takes the share branch instead of sending auth events.
			if(!m_vkApi.IsUserLoggedIn)
			{
				m_isGlobalAuth = false;
				
				return;
			}
		}
		
		public void shareFB()
		{
			if(!isAvailable(LGConfig.projectNameByProject(LGVRoot.current.ProjectName)))
				return;
		}
		
		public void shareOK()
		{
			if(!isAvailable(LGConfig.projectNameByProject(LGVRoot.current.ProjectName)))
				return;
		}

		#endregion
		
		#region CALLBACK AUTH SYSTEM C#
		
		private void FBInitCallback()
		{
			if(FB.IsInitialized) 
			{
				FB.ActivateApp();
			}
			else
			{
				Debug.Log("Failed to Initialize the Facebook SDK");
			}
		}
		
		/// <summary>
		/// Stops Unity time while a Facebook dialog hides the game and sets it back to 1 when the
		/// game shows; any other earlier timeScale is replaced with 1.
		/// </summary>
		private void FBOnHideUnity(bool isGameShown)
		{
			if(!isGameShown) 
			{
				Time.timeScale = 0;
			} 
			else 
			{
				Time.timeScale = 1;
			}
		}

		/// <summary>
		/// The result argument is not read: success is judged only by FB.IsLoggedIn, and the token
		/// is then taken from the SDK's current token.
		/// </summary>
		private void FBAuthCallback(ILoginResult result)
		{
			if(FB.IsLoggedIn)
			{
				FBToken = AccessToken.CurrentAccessToken;

				logMsg("FB ID " + idFB());
				
				eventSend(eventSocialAuth, this, 0);
				eventSend(eventSocialAuthFB, this, 0);

				m_isGlobalAuth = false;
			}
			else
			{
				eventSend(eventSocialAuth, this, 1);
				eventSend(eventSocialAuthFB, this, 1);

				m_isGlobalAuth = false;
			}
		}

		protected void vkSdkLoggedIn() 
		{
			logMsg("VK LOGGED IN");

			if(!m_vkApi.IsUserLoggedIn) 
			{
				logMsg("VK LOGGED IN failed");
				
				if(m_isGlobalAuth) 
				{
					eventSend(eventSocialAuth, this, 1);
					eventSend(eventSocialAuthVK, this, 1);

					m_isGlobalAuth = false;
				}
			}
			
			// A token with less than 120 left, in TokenValidFor's units, starts a new login; its
			// LoggedIn event enters this method again.
			if(VkApi.CurrentToken.TokenValidFor() < 120) 
			{
				m_vkApi.Login();
				
				return;
			}
			
			VKToken = VkApi.CurrentToken;
			
			if(m_isGlobalAuth) 
			{
				eventSend(eventSocialAuth, this, 0);
				eventSend(eventSocialAuthVK, this, 0);

				m_isGlobalAuth = false;
			} 
			else 
			{
				// With no auth request pending, the login is taken as part of a share.
				shareVK();
			}
			
			m_vkSettings.revoke = false;
			logMsg("VK ID " + idVK());
		}
		#endregion
		
		#endregion
	};
}
