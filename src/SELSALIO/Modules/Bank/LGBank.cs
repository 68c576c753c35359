/*
 * Loads a shop catalog from a payment server, merges it with prices from the platform store, and
 * runs three purchase paths: store purchases, free-point claims and external payments. getStore
 * sends the list request, and onGetItemIds sorts the reply into the "Consumables", "Frees" and
 * "Externals" groups in m_storeItems. requestProductData then either reports at once or asks
 * LGStoreObserver for consumable prices, and the observer's events end in LGEventBankLoaded.
 * buyFeature leads to onPurchaseFinished, which posts the receipt, and onCheckReceipt then
 * completes the transaction. m_currentProduct carries the chosen item from each request to its
 * callback, so a second request started before the callback runs overwrites it.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using LitJson;

using SELSALIO;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Common.Http;
using SELSALIO.Common.File;

using SELSALIO.Models;
using SELSALIO.Modules.Session;
using id = SELSALIO.Models.LGMBuy;

namespace SELSALIO.Modules.Bank
{
	/// <summary>
	/// Registered under the name "bank". The constructor subscribes to the observer's events, so
	/// store callbacks can reach this object only after construction finishes.
	/// </summary>
	public class LGBank : LGObject
	{
    	/// <summary>
    	/// Talks to the platform store. Its m_products, m_productTitles, m_descriptions, m_prices
    	/// and m_currencies are read after eventReceiveProductData fires.
    	/// </summary>
    	private	LGStoreObserver	m_storeObserver;
		/// <summary>
		/// Key of the item in progress: the m_id string for frees and the product ID for externals
		/// and consumables. It is set back to null when a flow finishes, and onCheckReceipt does
		/// nothing while it is null.
		/// </summary>
		private	string			m_currentProduct;
		private	string			m_currentReceipt;

		private	LGSession 		m_session;

		private string m_project;
		/// <summary>
		/// Payment-system code appended as p_system to every server path. It stays empty when the
		/// runtime platform matches no case below.
		/// </summary>
		private string m_platform;
		/// <summary>
		/// This field, m_urlWallVK and m_urlReview stay null until a catalog reply contains type 5,
		/// type 6 or product 10003.
		/// </summary>
		public 	string m_urlWallFB;
		public 	string m_urlWallVK;
		public 	string m_urlReview;

		#region paths
		private	string			m_pathGetItemsList;
		private	string			m_pathCheckReceipt;
		private	string			m_pathAddFreePoints;
		private	string			m_pathOfferFreePoints;
		private	string			m_pathOfferFreePoints2;
		#endregion
		
		/// <summary>
		/// Holds the purchases file. It gets an empty "Purchases" root and is saved when loading
		/// fails, as it does on first run.
		/// </summary>
		private	LGFileData		m_lastPurchases;
		
		/// <summary>
		/// Maps a group name to its items. Consumables and Externals are keyed by m_productId and
		/// Frees by m_id as a string; the whole map is rebuilt on each catalog reply.
		/// </summary>
		private	Dictionary<string, Dictionary<string, id>>	m_storeItems = new Dictionary<string, Dictionary<string, id>>();
		
		/// <summary>
		/// When true, every server request gets "&amp;test=1" and the receipt body gets info.test.
		/// The constructor sets it to false.
		/// </summary>
		private	bool			m_isSandbox;
		/// <summary>
		/// When true, onPurchaseFinished clears it and skips receipt handling for that one result.
		/// </summary>
		private	bool			m_consume;
		/// <summary>
		/// When true, onPurchaseFinished handles the receipt even if the result carries an error,
		/// then resets the flag.
		/// </summary>
		private bool			m_restore;
     
		public LGBank()
		{
			m_uniqueName 	= "bank";
            m_storeObserver = new LGStoreObserver();
            m_platform = String.Empty;
			// On OSXEditor the code depends on the project, so web builds can be run in the
			// editor. Any other platform leaves the code empty; construction still continues after
			// a log message.
			switch (Application.platform)
			{
				case RuntimePlatform.Android:
					m_platform = "google_u"; break;
				case RuntimePlatform.IPhonePlayer:
					m_platform = "itunes_u"; break;
				case RuntimePlatform.OSXPlayer:
					m_platform = "itunes_u"; break;
				case RuntimePlatform.OSXEditor:
					if (LGApplication.app().project() == "web" ) { m_platform = "yandex_html5"; } else { m_platform = "google_u"; }
					break;
				case RuntimePlatform.WSAPlayerARM:
					m_platform = "windows"; break;
				case RuntimePlatform.WebGLPlayer:
					m_platform = "yandex_html5"; break;
			}
			m_project 		= LGApplication.app().project();

			if (m_platform == string.Empty)
			{ 
				logMsg("Bank Not Available - unsupported platform");
			}

			m_session 		= LGApplication.app().session();


			// The paths are built once here, so m_platform must be settled first; a later change
			// to it would not reach these strings.
			m_pathGetItemsList		= "https://ps.paygate.example/cgi-bin/payment.cgi?cm=get_list&p_system=" + m_platform;
			m_pathCheckReceipt 	= "https://ps.paygate.example/cgi-bin/payment.cgi?cm=check_receipt&p_system=" + m_platform;
			m_pathAddFreePoints 	= "https://ps.paygate.example/cgi-bin/payment.cgi?cm=add_free_points&p_system=" + m_platform;
			m_pathOfferFreePoints 	= "https://cgi.paygate.example/tools/pay_in.php?System=yandex";
			m_pathOfferFreePoints2 	= "http://ps.payin.example/cgi-bin/payment.cgi?Merchant=shopmerchant";
			
			m_isSandbox 	= false;
			
			eventSign			(LGStoreObserver.eventReceiveProductData, onReceiveProductData);
			eventSign            (        LGStoreObserver.eventErrorProductData, onErrorProductData);
			eventSign(        LGStoreObserver.eventPurchaseFinished, onPurchaseFinished);
			
			m_lastPurchases	= new LGFileData();
			// Loading fails when the file does not exist yet, for example on first run.
			if (!m_lastPurchases.load("userData/purchases"))
			{
				LGData data 	= new LGData("Purchases");
				m_lastPurchases.contentDataSet(data);
				m_lastPurchases.save("userData/purchases");
			}
		}
		public bool isStoreAvailable()
		{
			return false;
		}
		public void getStore()
		{
			
			logMsg("LGBank get list");
			
			// The query carries the session key, language, project and vendor code. The reply goes
			// to onGetItemIds.
			String url = m_pathGetItemsList;
			
			url += "&key=" + m_session.key();
			url += "&lang=" + LGLocalizator.language();
			url += "&project=" + m_project;
			url += "&code=" + LGApplication.app().vendor();
			
			if ( m_isSandbox )
			{
				url += "&test=1";
			}
			
			m_session.urlSend(url, onGetItemIds);
		}
		private void onGetItemIds(LGEvent e)
		{
			logMsg("LGBank onGetStoreItems");
			
			// On a request error an empty list is sent with code 1; every successful path below
			// sends code 0.
			if ( e.isError() )
			{
				logMsg("LGBank onGetStoreItems error");
				
				List<LGMBuy> items = new List<LGMBuy>();
				
				eventSend("LGEventBankLoaded", items, 1);
				
				return;
			}
			LGHttpData httpData = e.m_data as LGHttpData;
			
			LGData data = httpData.responseData();
			
			List<string> iapIds = new List<string>();
			
			Dictionary<string, LGMBuy> consumables = new Dictionary<string, LGMBuy>();
			Dictionary<string, LGMBuy> frees = new Dictionary<string, LGMBuy>();
			Dictionary<string, LGMBuy> externals = new Dictionary<string, LGMBuy>();
			
			// The groups are cleared before they are added because Dictionary.Add throws on an
			// existing key. For the same reason, two server items with the same key in one group
			// also throw.
			m_storeItems.Clear();
			m_storeItems.Add("Consumables"	, consumables);
			m_storeItems.Add("Frees"		, frees);
			m_storeItems.Add("Externals"	, externals);
			
			for ( int i = 0; i < data.nodeCount(); i ++)
			{
				LGData itemData = data.node(i);
				LGMBuy item		= new LGMBuy();
				
				// Example: a price attribute of 1999 becomes an m_price of 19.99, because the
				// division is by 100.0 and not by an integer.
				item.m_id			= itemData.attrInt("id");
				item.m_icon			= itemData.attrStr("icon");
				item.m_productId	= itemData.attrStr("product_id");
				item.m_title		= LGCommon.urlDecode(itemData.attrStr("title"));
				// The server sends prices in hundredths. For IAP items this is replaced by the store
				// price once product data arrives.
				item.m_price		= itemData.attrInt("price") / 100.0;
				item.m_currency		= itemData.attrStr("currency");
				item.m_amount		= itemData.attrInt("amount");
				item.m_availableCount= itemData.attrInt("available");
				item.m_type			= itemData.attrInt("type");
				item.m_begin		= itemData.attrInt("date_begin");
				item.m_end			= itemData.attrInt("date_end");
				item.m_info			= itemData.node("info");
				
				if ( item.m_type == 1) // 1 == Точки Free
				{
					// Example: with min_balance 100 and next_buy 0, a balance of 40 makes the item
					// available, while a balance of 150 does not.
					item.m_available= 		item.m_info.attrInt("next_buy") == 0			// Можно и доступно по дате
										&& 	item.m_info.attrInt("min_balance") > LGApplication.app().session().balance()	// Выполнено требование баланса
				                        ;
										
					// Product 10003 is always marked available but is listed only after more than
					// 7 launches and while the stored review flag, kept per app version and user
					// ID, is not "1". m_urlReview is set either way.
					if ( itemData.attrStr("product_id") == "10003")
					{
						bool isReview = false;
						LGFileString reviewData = new LGFileString();
						if (reviewData.load("userData" + LGApplication.app().version() + "/" + LGMUser.lgMe().m_id.ToString() + "/review"))
						{
							String data1 = reviewData.contentString();
							isReview = data1 == "1";
						}
						item.m_available = true;
						if (LGApplication.app().launchCount() > 7 && !isReview) 
						{
							frees.Add(item.m_id.ToString(), item);
						}
						m_urlReview = LGCommon.urlDecode(itemData.attrStr("info.url"));
						logMsg("LGBank onGetItemsList m_reviewData=" + m_urlReview);
					}
					else 
					{
						frees.Add(item.m_id.ToString(), item);
					}
				}
				else if ( item.m_type == 5) // 5 == FB Wall
				{
					// Types 5, 6, 8 and 9 are marked available but are added to no group, so they
					// never appear in the LGEventBankLoaded lists.
					item.m_available	= true;
					
					m_urlWallFB			= LGCommon.urlDecode(item.m_info.attrStr("url"));
				}
				else if ( item.m_type == 6) // 6 == VK Wall
				{
					item.m_available	= true;
					
					m_urlWallVK			= LGCommon.urlDecode(item.m_info.attrStr("url"));
				}
				else if ( item.m_type == 7) // 7 == Точки Review
				{
					item.m_available	= true;
					
					frees.Add(item.m_id.ToString(), item);
				}
				else if ( item.m_type == 8) // 8 == Контакты и форма обратной связи - всегда доступна
				{
					item.m_available	= true;
				}
				else if ( item.m_type == 9) // 9 == FB Invite
				{
					item.m_available	= true;
				}
				else if ( item.m_type == 12)// 12 == Точки Ios (AppStore)
				{
					// Starts unavailable and becomes available only if the store returns product
					// data for the same ID.
					item.m_available	= false;
					
					consumables.Add(item.m_productId, item);
					
					iapIds.Add(itemData.attrStr("product_id"));
				}
				else if ( item.m_type == 22) // 22 == Кнопки Соцсетей внутри приложения
				{
					item.m_available	= true; // доступно всегда
					
					externals.Add(item.m_productId, item);
				}
			}
			
			logMsg("LGBank onGetItemsList from" + m_pathGetItemsList + " allItemIds=" + iapIds);
			
			requestProductData(iapIds);
		}
		
		private void requestProductData(List<string> ids)
		{
			// With no store IDs to look up, frees and externals are reported at once. This is the
			// only path whose list includes Externals.
			if ( ids.Count == 0)
			{
				logMsg("NO IAPs");
				
				List<LGMBuy> items = new List<LGMBuy>();
				
				foreach ( LGMBuy item in m_storeItems["Frees"].Values)
				{
					items.Add(item);
				}
				
				foreach ( LGMBuy item in m_storeItems["Externals"].Values)
				{
					items.Add(item);
				}
				
				eventSend("LGEventBankLoaded", items, 0);
				
				return;
			}
			
			// Otherwise the answer arrives later through onReceiveProductData or
			// onErrorProductData.
			m_storeObserver.start(ids, LGVRoot.current.ProjectName);
		}
		
        private void onReceiveProductData(LGEvent e)
        {
			logMsg(m_storeObserver.m_products.Count.ToString());
			
			// Each store product is matched against consumables by m_productId, and the inner loop
			// stops at the first match. Store title, description, price and currency replace the
			// server values.
			foreach(string product in m_storeObserver.m_products)
			{
				logMsg("um " + product);
				
				foreach ( LGMBuy item in m_storeItems["Consumables"].Values)
				{
					logMsg("cb " + item.m_id + "-" + product);
					if ( item.m_productId == product)
					{
						item.m_title			= m_storeObserver.m_productTitles[product];
						item.m_description		= m_storeObserver.m_descriptions[product];
						
						item.m_available		= true;
						
						item.m_price			= m_storeObserver.m_prices[product];
						item.m_currency			= m_storeObserver.m_currencies[product];
						break;
					}
				}
				
			}
			
			
			// The list holds frees first, then only those consumables the store confirmed;
			// unmatched ones are dropped.
			List<LGMBuy> items = new List<LGMBuy>();
			
			foreach ( LGMBuy item in m_storeItems["Frees"].Values)
			{
				items.Add(item);
			}
			
			foreach ( LGMBuy item in m_storeItems["Consumables"].Values)
			{
				if (item.m_available) 
				{
					items.Add(item);
				}
			}
			
			eventSend("LGEventBankLoaded", items, 0);
        }
        
        public void stopLoading()
        {
        	// Cancels any pending LGEventBankLoaded so listeners do not get a late catalog.
        	eventUnschedule("LGEventBankLoaded");
        }
        
		/// <summary>
		/// On a store error only frees are reported, and still with code 0.
		/// </summary>
		private void onErrorProductData(LGEvent e)
		{
						
			List<LGMBuy> items = new List<LGMBuy>();
			
			foreach ( LGMBuy item in m_storeItems["Frees"].Values)
			{
				items.Add(item);
			}
			
			eventSend("LGEventBankLoaded", items, 0);
		}
		
		public void getStoreIfNecessary()
		{
		}
		
		public void getReview()
		{
			
		}
		
		public void buyFeature(string featureId)
		{
			logMsg("Buy Feature " + featureId);
			
			// The wait dialog stays up until onPurchaseFinished hides it.
			LGApplication.app().modalmanager().modalWaitShow("wait.Waiting");
			
			if (!LGApplication.app().gameCenter().isInit()) {
				LGApplication.app().gameCenter().m_skip = true;
			}
			
			m_storeObserver.buyFeature(featureId);
			
			m_consume			= false;
		}
		
		/// <summary>
		/// featureId must be a key in Externals; the indexer throws KeyNotFoundException otherwise.
		/// </summary>
		public void offerFeature(string featureId)
		{
			m_currentProduct	= featureId;
			
			LGMBuy item = m_storeItems["Externals"][m_currentProduct];
			
			// The 14-character random word is sent both in the query and as the request body.
			String forsearch = LGCommon.getRndWord(14);
			
			String url = m_pathOfferFreePoints;
			
			url += "&key=" + m_session.key();
			url += "&project_id=" + m_project;
			url += "&session_key=" + m_session.sid();
			url += "&Amount=" + item.m_price;
			url += "&window_id=" + m_project;
			url += "&Currency=" + item.m_currency;
			url += "&lang=" + LGLocalizator.language();
			url += "&uid=" + m_session.id();
			url += "&phone=";
			url += "&service=" + featureId;
			url += "&forsearch=" + forsearch;
			
			if ( m_isSandbox )
			{
				url += "&test=1";
			}
			
			m_session.urlSend(url, "forsearch=" + forsearch, onOfferPoints);
			
			LGApplication.app().modalmanager().modalWaitShow("wait.Waiting");
		}
		private void onOfferPoints(LGEvent e)
		{
			LGApplication.app().modalmanager().modalWaitHide(true);
			logMsg("LGBank onGetPoints");
			
			if ( e.isError() )
			{
				logMsg("LGBank onGetPoints error");
				
				eventSend("LGEventBankGetPointsOk", this, 1);
				
				return;
			}
			LGHttpString httpData = e.m_data as LGHttpString;
			String	request = httpData.responseString();
			// A reply that starts with "ok" in any case counts as success. The first four
			// characters are skipped and the rest is used as PayGUID.
			if (request.Substring(0, 2).ToLower() == "ok")
			{
				LGMBuy item			= m_storeItems["Externals"][m_currentProduct];
				LGApplication.app().tracker().trackBuy("buy_free", String.Empty,
				                                       item.m_title,
				                                       item.purchase(),
				                                       item.m_currency,		
				                                       item.m_price.ToString(),
				                                       item.m_amount.ToString(),
				                                       0);
				m_currentProduct = null;

				String forsearch = LGCommon.getRndWord(14);
				
				String url = m_pathOfferFreePoints2;
				
				url += "&PayGUID=" + Uri.EscapeDataString(request.Substring(4));
				url += "&forsearch=" + Uri.EscapeDataString(forsearch);

				logMsg("Payin successful!!! " + url);

				// Opens the payment page in a new browser window through a page script call.
				Application.ExternalEval("window.open(\"" + url + "\");");

			}
			else
			{
				logMsg("Free item was not purchased");
				m_currentProduct = null;
			}

		}

		public void getFeature(string featureId)
		{
			// featureId is the item's m_id string, which onGetPoints later uses as the key into
			// Frees.
			m_currentProduct	= featureId;
			
			String url = m_pathAddFreePoints;
			
			url += "&free_product_id=" + featureId;
			url += "&key=" + m_session.key();
			url += "&lang=" + LGLocalizator.language();
			url += "&project=" + m_project;
			url += "&code=" + LGApplication.app().vendor();
			
			if ( m_isSandbox )
			{
				url += "&test=1";
			}
			
			m_session.urlSend(url, onGetPoints);
			
			LGApplication.app().modalmanager().modalWaitShow("wait.Waiting");
		}
		private void onGetPoints(LGEvent e)
		{
			LGApplication.app().modalmanager().modalWaitHide(true);
			logMsg("LGBank onGetPoints");
			
			if ( e.isError() )
			{
				logMsg("LGBank onGetPoints error");
				
				eventSend("LGEventBankGetPointsOk", this, 1);
				
				return;
			}
			LGHttpData httpData = e.m_data as LGHttpData;
			
			LGData data = httpData.responseData();
			
			// A reply root named "ok" sends code 0 and refreshes the balance. Other replies send
			// no event; code 4 also keeps m_currentProduct set.
			if ( data.name() == "ok")
			{
				eventSend("LGEventBankGetPointsOk", this, 0);
				
				m_session.balance(true);
				
				logMsg("Free item purchase successful!!!");

				LGMBuy item	= m_storeItems["Frees"][m_currentProduct];
				LGApplication.app().tracker().trackBuy("buy_free", String.Empty,
				                                       item.m_title,
				                                       item.purchase(),
				                                       item.m_currency,		
				                                       item.m_price.ToString(),
				                                       item.m_amount.ToString(),
				                                       0);

				m_currentProduct = null;
			}
			
			else
			{
				if ( data.attrInt("code") != 4)
				{
					logMsg("Free item was not purchased");

					m_currentProduct = null;
				}
			}
		}
		
		public void restoreTransactions()
		{
		}
		
		private void onPurchaseFinished(LGEvent result)
		{
			// The event is sent and the wait dialog hidden before any checks, so both happen even
			// for failures and skipped results.
			eventSend("LGBankPurchaseFinished", this, 0);

			LGApplication.app().modalmanager().modalWaitHide(true);

			if (m_consume)
			{
				m_consume = false;
				return;
			}

			if (result.m_error == 0 || m_restore)
			{
				m_restore = false;
				
				LGApplication.app().modalmanager().modalWaitShow("wait.Waiting");
				
				// The result data is a list: product ID first, then the receipt string.
				List<string> purchaseResult = result.m_data as List<string>;
				
				m_currentProduct	= purchaseResult[0];
				String returnReceipt = purchaseResult[1];
				
				LGData item		= new LGData("item");
				LGData cache	= new LGData(returnReceipt);

				switch (Application.platform)
				{
					// The Android receipt is nested JSON: the outer Payload string holds json and
					// signature, and json holds purchaseToken. Because returnReceipt is reused, it
					// ends as the signature, which is the value the log below prints.
					case RuntimePlatform.Android:
						JsonData newdata;
						JsonData newdata2;
						JsonData newdata3;
						newdata = JsonMapper.ToObject(returnReceipt);
						newdata2 = JsonMapper.ToObject((string)newdata["Payload"]);

						newdata3 = JsonMapper.ToObject((string)newdata2["json"]);

						returnReceipt = newdata3.ToJson();


						item.attrAdd("jsonData"	, LGCommon.urlEncode(returnReceipt));
						cache.attrAdd("jsonData"	, LGCommon.urlEncode(returnReceipt));

						returnReceipt = (string) newdata3["purchaseToken"];

						item.attrAdd("purchaseToken"	, LGCommon.urlEncode(returnReceipt));
						cache.attrAdd("purchaseToken"	, LGCommon.urlEncode(returnReceipt));

						returnReceipt = (string) newdata2["signature"];

						item.attrAdd("signature"	, LGCommon.urlEncode(returnReceipt));
						cache.attrAdd("signature"	, LGCommon.urlEncode(returnReceipt));

						break;

					case RuntimePlatform.IPhonePlayer:
						// Apple and Windows platforms send the raw receipt, URL-encoded, as
						// "receipt".
						item.attrAdd("receipt"	, LGCommon.urlEncode(returnReceipt));
						cache.attrAdd("receipt"	, LGCommon.urlEncode(returnReceipt));
						
						break;

					case RuntimePlatform.OSXPlayer:
						item.attrAdd("receipt"	, LGCommon.urlEncode(returnReceipt));
						cache.attrAdd("receipt"	, LGCommon.urlEncode(returnReceipt));
						break;

					case RuntimePlatform.OSXEditor:
						item.attrAdd("receipt"	, LGCommon.urlEncode(returnReceipt));
						cache.attrAdd("receipt"	, LGCommon.urlEncode(returnReceipt));
						break;

					case RuntimePlatform.WSAPlayerARM:
						logMsg("RECEIPT!!!! = " + returnReceipt);
						item.attrAdd("receipt"	, LGCommon.urlEncode(returnReceipt));
						cache.attrAdd("receipt"	, LGCommon.urlEncode(returnReceipt));
						break;
				}

				
				logMsg("Product " + m_currentProduct + " purchase Success" + returnReceipt);
				
				String url = m_pathCheckReceipt;

				// The key, project and test values go both into the query and into the info node
				// of the posted body.
				url += 		"&key=" + m_session.key();
				url += 		"&lang=" + LGLocalizator.language();
				url += 		"&project=" + m_project;
				url += 		"&code=" + LGApplication.app().vendor();
				
				if ( m_isSandbox )
				{
					url += "&test=1";
				}
				
				LGData data = new LGData("data");
				
				data.nodeAdd("info");
				data.attrAdd("info.key", 		m_session.key());
				data.attrAdd("info.project", 	m_project);
				
				data.attrAdd("info.cm", 		"check_receipt");
				data.attrAdd("info.p_system", 	m_platform);
				
				if ( m_isSandbox )
				{
					data.attrAdd("info.test", "1");
				}
				
				// The item node with the receipt fields is added under data after info.
				data.nodeAdd(item);
				
				
				m_session.urlSend(url, data, onCheckReceipt);		
			}
			
			else
			{
				logMsg("Product purchase Failed");
			}
		}
		private void onCheckReceipt(LGEvent e)
		{
			LGApplication.app().modalmanager().modalWaitHide(true);
			
			if ( m_currentProduct == null) { return; }
			
			
				// The store transaction is completed before the server result is read, so it ends
				// whether the check says ok or not.
				m_storeObserver.completeTransaction(m_currentProduct);

				LGHttpData httpData = e.m_data as LGHttpData;
				
				LGData data = httpData.responseData();
				
				String transactionId = data.attrStr("transaction_id");
				
				// The indexer throws if m_currentProduct is not a Consumables key. The loop then
				// selects the item whose m_productId matches.
				LGMBuy item		= m_storeItems["Consumables"][m_currentProduct];
				
				foreach ( LGMBuy tItem in m_storeItems["Consumables"].Values)
				{
					if ( tItem.m_productId == m_currentProduct)
					{
						item = tItem;
						break;
					}
				}
				
				if ( data.name() == "ok")
				{
					logMsg("Purchase Successful");
					
					LGApplication.app().tracker().trackBuy("buy_cash", transactionId,
					                             item.m_title,
					                             item.purchase(),
					                             item.m_currency,		
					                             item.m_price.ToString(),
					                             item.m_amount.ToString(),
					                             0);
				}
				
				else
				{
					logMsg("Purchase Failed");
				}
				
				// m_currentProduct is cleared and the balance refreshed for both outcomes, and the
				// final event always carries code 0.
				m_currentProduct	= null;
				
				m_session.balance(true);

			eventSend("LGEventBankGetPointsOk", null, 0);
		}
	}
}
