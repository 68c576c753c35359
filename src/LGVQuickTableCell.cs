/*
 * Shows one table as a cell in a table list. setTable builds a seat layout that matches the
 * table's seat count. The state property switches among the empty, destroyed and seated panels,
 * and the seated panel also fills labels, seats and buttons from the table. Taps set the table's
 * watch intent where relevant and forward the table to the collection given by setCollection, so
 * both setters must run before taps arrive.
 */
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Models;
using SELSALIO.Modules;
using SELSALIO.Common;
using System;
using UnityEngine.SocialPlatforms;
using UnityEngine.EventSystems;


public class LGVQuickTableCell : LGVObject
{
  protected LGMTable  m_tab;
  protected LGVQuickCollection  m_coll;
  
  /// <summary>
  /// Seat layouts indexed by seat count minus two: element 0 serves two-seat tables, element 1
  /// three-seat ones, and so on.
  /// </summary>
  [SerializeField] protected LGVObject[] placesPrefab;
  [SerializeField] protected Text  m_betLabel;
  [SerializeField] protected Text  m_timeLabel;
  [SerializeField] protected Text  m_customLabel;
  [SerializeField] protected GameObject  m_empty;
  [SerializeField] protected GameObject  m_destroyed;
  [SerializeField] protected GameObject  m_places;
  [SerializeField] protected Image BackShine;
  [SerializeField] protected Image BackHighlightDestroyed;
  [SerializeField] protected Image BackHighlightPlaces;
  
  [SerializeField] protected GameObject  m_ButtonPlay;
  [SerializeField] protected GameObject  m_ButtonPlayPass;
  [SerializeField] protected GameObject  m_ButtonWatch;
  [SerializeField] protected GameObject  m_ButtonWatchPass;
  [SerializeField] protected GameObject  m_ButtonLock;
  
  public enum QuickTableCellState
  {
    Empty,
    Destroyed,
    Places,
  }
  protected QuickTableCellState  m_state;
  /// <summary>
  /// Seat views found in the instantiated layout, in hierarchy order; setTableParam pairs them by
  /// index with the table's places.
  /// </summary>
  protected LGVQuickUserPlace[] m_cellPlaces;
  
  protected LGVQuickTableCell()
  {
  }
  
  /// <summary>
  /// The layout is built before m_tab is stored. Each non-null call instantiates another layout
  /// under this cell and replaces m_cellPlaces, while a null table clears m_tab and leaves the old
  /// seats in place.
  /// </summary>
  public  void  setTable(LGMTable tab)
  {
    if(tab != null)
      places(transform,tab.m_places.Count);
    
    m_tab = tab;
  }
  
  public  void  setCollection(LGVQuickCollection col)  {  m_coll = col;  }

  /// <summary>
  /// The matching panel is shown and the other two hidden, with missing panels skipped; only Places
  /// goes on to refresh the table data.
  /// </summary>
  protected void setState(QuickTableCellState sts)
  {
    if(sts == QuickTableCellState.Empty)
    {
      if(m_empty)
        m_empty.SetActive(true);
      if(m_destroyed)
        m_destroyed.SetActive(false);
      if(m_places)
        m_places.SetActive(false);
    }else if(sts == QuickTableCellState.Destroyed){
      if(m_empty)
        m_empty.SetActive(false);
      if(m_destroyed)
        m_destroyed.SetActive(true);
      if(m_places)
        m_places.SetActive(false);
    }else if(sts == QuickTableCellState.Places){
      if(m_empty)
        m_empty.SetActive(false);
      if(m_destroyed)
        m_destroyed.SetActive(false);
      if(m_places)
        m_places.SetActive(true);
      setTableParam();
    }
    
    
  }
  
  /// <summary>
  /// Codes 1 to 5 show play, play with pass, watch, watch with pass and lock respectively, one at a
  /// time; any other code hides all five.
  /// </summary>
  protected void  setPlayButton(int i)
  {
    if(m_ButtonPlay)
      m_ButtonPlay.gameObject.SetActive(i==1);
    if(m_ButtonPlayPass)
      m_ButtonPlayPass.gameObject.SetActive(i==2);
    if(m_ButtonWatch)
      m_ButtonWatch.gameObject.SetActive(i==3);
    if(m_ButtonWatchPass)
      m_ButtonWatchPass.gameObject.SetActive(i==4);
    if(m_ButtonLock)
      m_ButtonLock.gameObject.SetActive(i==5);
  }
  
  protected  void  setTableParam()
  {
    if(m_tab == null)    return;
    
    int num = m_tab.m_places.Count;
    
    // When the seat views don't match the table's places, as for a seat count with no layout
    // prefab, labels and buttons are left unchanged too.
    if(m_cellPlaces != null && m_cellPlaces.Length == num)
    {
      for(int i=0; i<m_tab.m_places.Count; i++)    m_cellPlaces[i].setUser(m_tab.m_places[i].m_user,true);
      
      if(m_betLabel)
        m_betLabel.text = LGCommon.moneyFormatted(m_tab.m_bet/100);
      
      if(m_timeLabel)
        m_timeLabel.text = LGCommon.timeFormatted(m_tab.m_gameTime);
      
      if(m_customLabel)
        m_customLabel.text = m_tab.m_expandCustom;
      
      if(m_ButtonPlay)
        m_ButtonPlay.gameObject.SetActive(false);
      if(m_ButtonPlayPass)
        m_ButtonPlayPass.gameObject.SetActive(false);
      if(m_ButtonWatch)
        m_ButtonWatch.gameObject.SetActive(false);
      if(m_ButtonWatchPass)
        m_ButtonWatchPass.gameObject.SetActive(false);
      if(m_ButtonLock)
        m_ButtonLock.gameObject.SetActive(false);
      
      if(!m_tab.m_private)
      {
        if(m_ButtonPlay)
          m_ButtonPlay.gameObject.SetActive(true);
        
        // A full table or a bet above the session balance blocks play: with bet 500 and balance
        // 300, play is hidden, and watch shows if observing is allowed, otherwise lock.
        if(m_tab.m_placeFree == 0 || m_tab.m_bet > LGApplication.app().session().balance())
        {
          m_ButtonPlay.gameObject.SetActive(false);
          m_ButtonWatch.gameObject.SetActive(m_tab.m_observe);
          m_ButtonLock.gameObject.SetActive(!m_tab.m_observe);
        }
      }else{
        // Private tables use the pass variants of play and watch, under the same blocking rules.
        m_ButtonPlayPass.gameObject.SetActive(true);
        
        if(m_tab.m_placeFree == 0 || m_tab.m_bet > LGApplication.app().session().balance())
        {
          m_ButtonPlayPass.gameObject.SetActive(false);
          m_ButtonWatchPass.gameObject.SetActive(m_tab.m_observe);
          m_ButtonLock.gameObject.SetActive(!m_tab.m_observe);
        }
      }
    }
  }
  //===============================================================================================================
  public QuickTableCellState state
  {
    get
    {
      return m_state;
    }
    set
    {
      m_state = value;
      setState(m_state);
    }
  }
  
  //===============================================================================================================
  public void turnOffHighlight()
  {
    // The true argument makes the 0.2 s fade ignore Time.timeScale.
    BackHighlightDestroyed.CrossFadeAlpha(0.0f,0.2f,true);
    BackHighlightPlaces.CrossFadeAlpha(0.0f,0.2f,true);
  }
  //===============================================================================================================
  public void  onCellTouch()
  {
  
    // Destroyed cells ignore taps. The collection is notified before this cell's highlights jump
    // to full alpha with zero duration.
    if(m_state != QuickTableCellState.Destroyed)
    {
      logMsg("LGVQuickTableCell: onCellTouch");
      m_coll.onCellTouch(m_tab);
      BackHighlightDestroyed.CrossFadeAlpha(1.0f,0.0f,true);
      BackHighlightPlaces.CrossFadeAlpha(1.0f,0.0f,true);
    }
  }

  public void  onPlayTouch()
  {
    logMsg("LGVQuickTableCell: onPlayTouch");
    
    // The watch intent is written on the shared table model before forwarding, so the collection
    // receives it already set; onLockTouch leaves it untouched.
    m_tab.m_wantToWatch = false;
    m_coll.onCellPlayTouch(m_tab);
  }

  public void  onPlayPassTouch()
  {
    logMsg("LGVQuickTableCell: onPlayPassTouch");
    
    m_tab.m_wantToWatch = false;
    m_coll.onCellPlayPassTouch(m_tab);
  }

  public void  onWatchTouch()
  {
    logMsg("LGVQuickTableCell: onWatchTouch");

    m_tab.m_wantToWatch = true;
    m_coll.onCellWatchTouch(m_tab);
  }

  public void  onWatchPassTouch()
  {
    logMsg("LGVQuickTableCell: onWatchPassTouch");
    
    m_tab.m_wantToWatch = true;
    m_coll.onCellWatchPassTouch(m_tab);
  }

  public void  onLockTouch()
  {
    logMsg("LGVQuickTableCell: onLockTouch");
    
    m_coll.onCellLockTouch(m_tab);
  }

  public void  places(Transform parent,int num)
  {
    // Accepts seat counts from 2 to placesPrefab.Length + 1. With three prefabs, 4 seats uses
    // placesPrefab[2], while 1 or 5 seats instantiate nothing and keep the previous m_cellPlaces.
    if(num > 1 && num < placesPrefab.Length+2)
    {
      GameObject g = placesPrefab[num-2].instantiate();
      g.transform.SetParent(parent,false);
      
      m_cellPlaces = g.GetComponentsInChildren<LGVQuickUserPlace>();
    }
  }

  public void  update()
  {
    if(m_places == null)  return;
    
    // Alpha is set to 1 on the colour first so the shine restarts fully visible, then fades out
    // over one second of scaled time.
    BackShine.color = new Color(BackShine.color.r,BackShine.color.g,BackShine.color.b,1.0f);
    BackShine.CrossFadeAlpha(0.0f,1.0f,false);
    
    setTableParam();
  }
  
  public override void onStart()
  {
    base.onStart();
    
    BackHighlightDestroyed.CrossFadeAlpha(0.0f,0.01f,false);
    BackHighlightPlaces.CrossFadeAlpha(0.0f,0.01f,false);
    // Near-instant fades to zero hide both highlights and the shine at start, before the stored
    // state is applied.
    BackShine.CrossFadeAlpha(0.0f,0.01f,false);
    
    setState(m_state);
  }
}
