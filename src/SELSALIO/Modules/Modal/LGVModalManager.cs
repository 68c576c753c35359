/*
 * Creates and destroys modal windows under one RectTransform, keeping two lists: wait screens and
 * ordinary modals. Prefabs are looked up by lower-cased name in LGVPrefabStorage.current, then
 * instantiated by modalLoad and given their content. Showing either kind locks the application's
 * back button. Among wait screens only the newest is active; earlier ones are deactivated as newer
 * ones open and reactivated as those close. Static helpers open specific pickers through
 * LGApplication.app().modalmanager() and attach callbacks to them.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Modules.Session;
using SELSALIO.Modules.Prefab;
using SELSALIO.Models;

namespace SELSALIO.Modules.Modal
{
    public class LGVModalManager : LGObjectUpdate
    {
        /// <summary>
        /// Both lists start empty; place becomes the parent of every modal and wait screen.
        /// </summary>
        public LGVModalManager(RectTransform place)
        {
            m_modalsWait = new List<LGVModal>();
            
            m_modals = new List<LGVModal>();
            
            modalPlace = place;
        }
        
        /// <summary>
        /// The update cycle started here is stopped in onDestroy, so the two calls stay paired. The
        /// handlers subscribed here receive session and application sleep and wake events.
        /// </summary>
        protected override bool onCreate()
        {
			base.start(1L, 10L);
			this.eventSign(LGSession.eventSleep, new System.Action<LGEvent>(this.onSleep));
			this.eventSign(LGSession.eventWake, new System.Action<LGEvent>(this.onWake));
			this.eventSign(LGSession.eventSleepTry, new System.Action<LGEvent>(this.onSleepTry));
			this.eventSign(LGSession.eventWakeTry, new System.Action<LGEvent>(this.onWakeTry));
			this.eventSign(LGEventManager.eventSleep, new System.Action<LGEvent>(this.onAppSleep));
			this.eventSign(LGEventManager.eventWake, new System.Action<LGEvent>(this.onAppWake));
            return true;
        }
		
		protected override void onDestroy()
		{
            base.stop();
		}
		
		protected void onWake(LGEvent e)
		{
		}
		
		protected void onSleep(LGEvent e)
		{
		}
		
		protected void onWakeTry(LGEvent e)
		{
		}
		
		protected void onSleepTry(LGEvent e)
		{
		}
		
		protected void onAppWake(LGEvent e)
		{
		}
		
		protected void onAppSleep(LGEvent e)
		{
		}

		/// <summary>
		/// Only the lookup name is lowered, so keys in m_modals must already be lower case. An
		/// unknown name gives null, which modalLoad and modalShow pass on as a null result.
		/// </summary>
		DeviceSpecificPrefabBase ModalPrefabByName(string name)
        {
            string lname = name.ToLower();
            if(LGVPrefabStorage.current.m_modals.ContainsKey(lname))
                return LGVPrefabStorage.current.m_modals[lname];
            return null;
        }
        
        /// <summary>
        /// The instance takes the prefab's name so that name lookups in modalShow, modalHide,
        /// getModal and isModalShow can find it. SetParent with false keeps the prefab's local
        /// layout. The prefab must carry an LGVModal component, or the content assignment fails.
        /// </summary>
        protected LGVModal modalLoad(LGVObject prefab, object content)
        {
            if (prefab != null)
            {
                GameObject go = prefab.instantiate();
    
                go.name = prefab.name;

                go.transform.SetParent(modalPlace, false);
            
                LGVModal bm = go.GetComponent<LGVModal>();
                
                bm.content = content;
                
                return bm;
            }
            
            return null;
        }
        
        /// <summary>
        /// The requested name becomes the wait screen's content. The return value is the count
        /// after adding: a second call returns 2, with the first screen hidden.
        /// </summary>
        public int modalWaitShow(string name)
        {
            LGVModal newWait = modalLoad(ModalPrefabByName("LGVWait"), name);
            
            if (m_modalsWait.Count > 0)
                m_modalsWait[m_modalsWait.Count - 1].gameObject.SetActive(false);
            
            m_modalsWait.Add(newWait);
            
            LGApplication.app().lockBackButton();
            
            return m_modalsWait.Count;
        }
        
        /// <summary>
        /// Закрывает все окна ожидания или только текущее.
        /// </summary>
        /// <param name="force">Если true, то закрывает текущее и следующие окна. Если false закрывает только текущее окно</param>
        public int modalWaitHide(bool force)
        {
            // The non-forced branch removes the newest screen, the last entry, and re-activates the
            // new last entry, the screen hidden by modalWaitShow.
            if (m_modalsWait.Count > 0)
            {
                // Forcing destroys every wait screen from newest to oldest. The back button
                // unlocks only if no ordinary modal remains.
                if (force)
                {
                    for (int i = m_modalsWait.Count - 1; i >= 0; i--)
                    {
                        MonoBehaviour.Destroy(m_modalsWait[i].gameObject);
                        
                        m_modalsWait.RemoveAt(i);
                    }
                
                    if (m_modals.Count == 0)
                        LGApplication.app().unlockBackButton();
                }
                else
                {
                    LGVModal wait = m_modalsWait[m_modalsWait.Count - 1];
                    
                    MonoBehaviour.Destroy(wait.gameObject);
                    
                    m_modalsWait.RemoveAt(m_modalsWait.Count - 1);
                    
                    if (m_modalsWait.Count > 0)
                        m_modalsWait[m_modalsWait.Count - 1].gameObject.SetActive(true);
                    else if (m_modals.Count == 0)
                        LGApplication.app().unlockBackButton();
                }
            }
            
            // Returns the remaining count; an empty list is left untouched and 0 is returned.
            return m_modalsWait.Count;
        }
        
        public bool isModalWaitShow()
        {
            if (m_modalsWait.Count > 0)
                return true;
            
            return false;
        }
        
        public LGVModal modalShow(string name, object context, bool unique)
        {
            return modalShow(ModalPrefabByName(name), context, unique);
        }
        
        /// <summary>
        /// With unique set, an already open modal of the same name is returned and no new instance
        /// is created. A null DSP shows nothing and returns null.
        /// </summary>
        public LGVModal modalShow(LGVObject DSP, object context, bool unique)
        {
            if (DSP == null)
                return null;
            
            if (unique)
            {
                for (int m = 0; m < m_modals.Count; m++)
                {
                    if (m_modals[m].gameObject.name == DSP.name)
                        return m_modals[m];
                }
            }
            
            // The new modal is appended, so index 0 is always the oldest open modal.
            LGVModal newModal = modalLoad(DSP, context);
            
            m_modals.Add(newModal);
            
            LGApplication.app().lockBackButton();
            
            return newModal;
        }
        
        public LGVModal modalShow(string name, bool unique)
        {
            return modalShow(name, null, unique);
        }
        
        /// <summary>
        /// Destroys every modal newest first and returns 0. The back button unlocks only if no wait
        /// screen is open.
        /// </summary>
        public int modalHideAll()
        {
            for (int i = m_modals.Count - 1; i >= 0; i--)
            {
                MonoBehaviour.Destroy(m_modals[i].gameObject);
                
                m_modals.RemoveAt(i);
            }
            
            if (m_modalsWait.Count == 0)
                LGApplication.app().unlockBackButton();
            
            return m_modals.Count;
        }
        
        /// <summary>
        /// Removes every modal whose object name matches, not just the first. Iterating backwards
        /// keeps the remaining indices valid as RemoveAt shifts later entries.
        /// </summary>
        public int modalHide(string name)
        {
            for (int i = m_modals.Count - 1; i >= 0; i--)
            {
                if (m_modals[i].gameObject.name == name)
                {
                    MonoBehaviour.Destroy(m_modals[i].gameObject);
                    
                    m_modals.RemoveAt(i);
                }
            }
            
            if (m_modals.Count == 0 && m_modalsWait.Count == 0)
                LGApplication.app().unlockBackButton();
            
            return m_modals.Count;
        }
        
        /// <summary>
        /// With all false, only the newest modal carrying a component of that type is removed; with
        /// all true, every such modal is removed.
        /// </summary>
        public int modalHide(System.Type type, bool all)
        {
            for (int i = m_modals.Count - 1; i >= 0; i--)
            {
                if (m_modals[i].GetComponent(type) != null)
                {
                    MonoBehaviour.Destroy(m_modals[i].gameObject);
                    
                    m_modals.RemoveAt(i);
                    
                    if (!all)
                        break;
                }
            }
            
            if (m_modals.Count == 0 && m_modalsWait.Count == 0)
                LGApplication.app().unlockBackButton();
            
            return m_modals.Count;
        }
        
        /// <summary>
        /// Checks only m_modals[0], the oldest open modal, not whether any open modal matches.
        /// </summary>
        public bool isModalShow(System.Type type)
        {
            if (m_modals.Count > 0 && m_modals[0].GetComponent(type) != null)
                return true;
            
            return false;
        }
        
        public bool isModalShow(string name)
        {
            if (m_modals.Count > 0 && m_modals[0].gameObject.name == name)
                return true;
            
            return false;
        }
        
        /// <summary>
        /// Returns null for an index at or past the count, so with two modals open, modal(2) is
        /// null.
        /// </summary>
        public LGVModal modal(int i)
        {
            if (m_modals.Count > 0 && i < m_modals.Count)
                return m_modals[i];
            
            return null;
        }
        
        public int modalCount()
        {
            return m_modals.Count;
        }
        
        /// <summary>
        /// Returns the first match in opening order, oldest first.
        /// </summary>
        public LGVModal getModal(string name)
        {
            for (int m = 0; m < m_modals.Count; m++)
            {
                if (m_modals[m].gameObject.name == name)
                    return m_modals[m];
            }
            return null;
        }
        
        // ======================================================================
        // Specific modal show functions

        public static LGVPicker2Buttons Button2PickerShow(LGVPicker2Buttons.OnButtonTouch onButton1Touch, LGVPicker2Buttons.OnButtonTouch onButton2Touch)
        {
            // The lgvpicker2buttons prefab must carry an LGVPicker2Buttons component, or the
            // as-cast yields null and setting the delegates throws. unique is false, so each call
            // opens a new picker.
            LGVPicker2Buttons bp = LGApplication.app().modalmanager().modalShow("LGVPicker2Buttons", false) as LGVPicker2Buttons;
            bp.onButton1TouchDelegat = onButton1Touch;
            bp.onButton2TouchDelegat = onButton2Touch;
            return bp;
        }

        public static LGVPicker4Buttons Button4PickerShow(LGVPicker2Buttons.OnButtonTouch onButton1Touch, LGVPicker2Buttons.OnButtonTouch onButton2Touch, LGVPicker2Buttons.OnButtonTouch onButton3Touch, LGVPicker2Buttons.OnButtonTouch onButton4Touch)
        {
            // All four buttons take the LGVPicker2Buttons delegate type, and the prefab must carry
            // an LGVPicker4Buttons component.
            LGVPicker4Buttons bp = LGApplication.app().modalmanager().modalShow("LGVPicker4Buttons", false) as LGVPicker4Buttons;
            bp.onButton1TouchDelegat = onButton1Touch;
            bp.onButton2TouchDelegat = onButton2Touch;
            bp.onButton3TouchDelegat = onButton3Touch;
            bp.onButton4TouchDelegat = onButton4Touch;
            return bp;
        }
        
        public static LGVSinglePicker StringPickerShow(string path, System.Collections.Generic.Dictionary<string, string> content, LGVSinglePicker.OnSelectItemDelegate aaa)
        {
            // The path is used as the prefab name. unique is false, so every call opens a fresh
            // picker and subscribes the callback to it, and the prefab must be an LGVSinglePicker.
            LGVSinglePicker bt = LGApplication.app().modalmanager().modalShow(path, false) as LGVSinglePicker;
            bt.onSelectItem += aaa;
            bt.setItems(content);
            return bt;
        }
        
        public static LGVModal countryPickerShow(LGVSinglePicker.OnSelectItemDelegate aaa)
        {
            return LGVModalManager.StringPickerShow("LGVPickerCountry", LGCommon.countries, aaa);
        }
        
        /// <summary>
        /// The gender and language pickers share the LGVPickerString prefab; only the item
        /// dictionary differs.
        /// </summary>
        public static LGVModal genderWithUnknownPickerShow(LGVSinglePicker.OnSelectItemDelegate aaa)
        {
            return LGVModalManager.StringPickerShow("LGVPickerString", LGCommon.gendersWithUnknown, aaa);
        }
        
        public static LGVModal genderPickerShow(LGVSinglePicker.OnSelectItemDelegate aaa)
        {
            return LGVModalManager.StringPickerShow("LGVPickerString", LGCommon.genders, aaa);
        }
        
        public static LGVModal languagesPickerShow(LGVSinglePicker.OnSelectItemDelegate aaa)
        {
            return LGVModalManager.StringPickerShow("LGVPickerString", LGCommon.languages, aaa);
        }
        
        /// <summary>
        /// The base LGVModal is returned, while the callback is attached through the LGVDatePicker
        /// cast, which must succeed.
        /// </summary>
        public static LGVModal DataPickerShow(LGVDatePicker.OnSelectItemDelegate aaa)
        {
            LGVModal bt = LGApplication.app().modalmanager().modalShow("LGVPickerDate", false);
            LGVDatePicker bp = bt as LGVDatePicker;
            bp.onSelectItem += aaa;
            return bt;
        }
        
        /// <summary>
        /// Parent of every instantiated modal and wait screen, set by the constructor.
        /// </summary>
        public RectTransform modalPlace;
        
        /// <summary>
        /// Wait screens in opening order; only the last one is active.
        /// </summary>
        private List<LGVModal> m_modalsWait;
        
        private List<LGVModal> m_modals;
    }
}
