/*
 * Wraps Unity IAP so the rest of the app sees store results as events. start registers each
 * requested id as a consumable, mapped to the store for the running platform, and initializes
 * Unity IAP with this object as listener. OnInitialized caches the controller and extension
 * provider in static fields and fills the per-product dictionaries, keyed by product id, before
 * announcing the list. buyFeature and completeTransaction both read the static controller, so
 * initialization must have succeeded before either is called. A purchase is reported through
 * eventPurchaseFinished and stays pending until completeTransaction confirms it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using UnityEngine.Purchasing;

namespace SELSALIO.Common
{
	public class LGStoreObserver : LGObject, IStoreListener
	{
		public static string eventReceiveProductData	= "/event/bank/list";
		public static string eventErrorProductData		= "/event/bank/error";
		public static string eventPurchaseFinished		= "/event/bank/purchase";

		/// <summary>
		/// Static, so every instance shares one initialized controller.
		/// </summary>
		public static IStoreController m_StoreController = null;
		public static IExtensionProvider m_StoreExtensionProvider = null;

		public List<string> m_products;
		public Dictionary<string, string> m_productTitles;
		public Dictionary<string, string> m_descriptions;
		public Dictionary<string, double> m_prices;
		public Dictionary<string, string> m_currencies;

		public LGStoreObserver()
		{
			m_products			= new List<string>();
			m_productTitles		= new Dictionary<string, string>();
			m_descriptions		= new Dictionary<string, string>();
			m_prices			= new Dictionary<string, double>();
			m_currencies		= new Dictionary<string, string>();
		}
		
		public void start(List<string> ids, string project)
		{	
			// A repeated start after initialization skips the setup and resends the list event at
			// once, leaving this instance's dictionaries as they are.
			if(m_StoreController != null)
			{
				logMsg("already loaded");
				eventSend(eventReceiveProductData, this, 0);
				return;
			}
			
			logMsg("ProceduralLoadingBehavior IAPs");
			
			var module = StandardPurchasingModule.Instance();
			var builder = ConfigurationBuilder.Instance(module);
			
			// for googlePlay
			builder.Configure<IGooglePlayConfiguration>().SetPublicKey(LGConfig.inaAppPurchasingKey(project));
			
			//Set the right ID types...
			foreach (string x in ids) 
			{
				logMsg("LGBank request product "+x);
                // Platforms not named in the switch leave app null, so the product is added
                // without a store-specific id mapping.
                IDs app = null;
                switch (Application.platform)
                {
                case RuntimePlatform.Android:
                    app = new IDs(){{x, GooglePlay.Name}};
                    break;
                case RuntimePlatform.IPhonePlayer:
                    app = new IDs(){{x, AppleAppStore.Name}};
                    break;
                case RuntimePlatform.OSXEditor:
                    app = new IDs(){{x, MacAppStore.Name}};
                    break;
                case RuntimePlatform.OSXPlayer:
                    app = new IDs(){{x, MacAppStore.Name}};
                    break;
                case RuntimePlatform.WSAPlayerARM:
                    app = new IDs(){{x, WinRT.Name}};
                    break;
				}
				// Every product is registered as Consumable, whatever it is in the store.
				builder.AddProduct(x, ProductType.Consumable, app);
			}

			// Now we're ready to initialize Unity IAP.
			UnityPurchasing.Initialize(this, builder);
		}
			
		public void buyFeature(string featureId)
		{
			Product product = m_StoreController.products.WithID(featureId);
			if (product == null) {
				logMsg("Buy Feature failed - no product");
				return;
			}

			if (!product.availableToPurchase) {
				logMsg("Buy Feature failed - product unavailable");
				return;
			}
			
			m_StoreController.InitiatePurchase(product);
		}

		public void completeTransaction(string featureId)
		{
			Product product = m_StoreController.products.WithID(featureId);
			m_StoreController.ConfirmPendingPurchase(product);
		}

		/**************************************************/
		/* Implementation of IStoreListener                     */
		/**************************************************/
		public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
		{
			logMsg("OnInitialized: PASS");
			
			m_StoreController = controller;
			m_StoreExtensionProvider = extensions;
			
			// Cleared before refilling because Dictionary.Add throws on a key that is already
			// present, which a second initialization would otherwise hit.
			m_products.Clear();
			m_productTitles.Clear();
			m_descriptions.Clear();
			m_prices.Clear();
			m_currencies.Clear();
			
			foreach(Product product in m_StoreController.products.all)
			{
				logMsg("STORE ITEM LOADED: "+product.definition.id+","+product.metadata.localizedTitle+","+product.metadata.localizedPrice);
				
				string productId			= product.definition.id;
				m_products.Add(productId);
				
				string productTitle			= product.metadata.localizedTitle;
				// Cuts from the character before '(' to the end, so "Coins (Extra)" becomes
				// "Coins".
				if (productTitle.Contains("("))
				{
					productTitle			= productTitle.Remove(productTitle.IndexOf('(') - 1);
				}
				
				m_productTitles.Add(productId, productTitle);
				m_descriptions.Add(productId, product.metadata.localizedDescription);
				// The price is cast to double before it is stored.
				m_prices.Add(productId, (double)(product.metadata.localizedPrice));
				m_currencies.Add(productId, product.metadata.isoCurrencyCode);
			} 
			
			eventSend(eventReceiveProductData, this, 0);
		}
		
		public void OnInitializeFailed(InitializationFailureReason error)
		{
			logMsg("OnInitializeFailed InitializationFailureReason:" + error);
			
			eventSend(eventErrorProductData, this, 0);
		}

		/// <summary>
		/// Sends a two-item list, product id then receipt, with 0 as the last argument; returning
		/// Pending leaves the transaction open until completeTransaction calls
		/// ConfirmPendingPurchase.
		/// </summary>
		public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
		{
			List<string> recieptInfo = new List<string>();
			recieptInfo.Add(args.purchasedProduct.definition.id);
			recieptInfo.Add(args.purchasedProduct.receipt);
			
			eventSend(eventPurchaseFinished, recieptInfo, 0);
			
			return PurchaseProcessingResult.Pending;
		}
		
		public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
		{
			// Uses the same event name as a successful purchase but passes the failure reason as
			// data and 1 instead of 0, so listeners must tell the two apart by that value.
			eventSend(eventPurchaseFinished, (object)failureReason, 1);
		}
	}
}
