/*
 * Drives one visual reel as a Unity component and coordinates all reels through static state.
 * Every instance registers itself in Awake, and spin() starts them all together; each one then
 * polls the model until a spin result exists. With a result present, a reel waits until its
 * rotation reaches a set angle and its id is the current stop turn. It then puts copies of the
 * result symbols into slots 7 to 14 and slows down through a fixed speed table. Each reel reports
 * its stop, and when the stop count reaches the instance count the game is set active again;
 * cellSet and windowSet replace single visible cells directly.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using SELSALIO.Game.Slots;

namespace SELSALIO.Game.Slots
{
public class SlotMovement : MonoBehaviour
{
    private static int count = 0;             // всего объектов
    private static int countStop = 0;         // остановлено
    /// <summary>
    /// Every registered reel in Awake order; windowSet sends cell i to the reel at index i modulo
    /// count.
    /// </summary>
    private static List<SlotMovement> Objects = new List<SlotMovement>();
    /// <summary>
    /// Speeds applied one per FixedUpdate while stopping; after the first step, with 13 entries
    /// left, idStop moves on so reels halt in turn, and the reel halts on the step after the 14th.
    /// </summary>
    private static List<float> StopListStatic = new List<float>() { 18.0f, 18.0f, 17.0f, 17.0f,
            16.0f, 14.0f, 12f, 10f, 8f, 6f, 4f, 2.5f, 1f, 0.5f
        };
    private static int idStop = 0; //какая группа символов собирается остановиться
    /// <summary>
    /// Keeps spin() from restarting while reels move; Awake, init() and any reel that finishes
    /// stopping clear it.
    /// </summary>
    private static bool isSpin = false;
    private List<float> StopList;

    public int id;                // id объекта
    private bool isStopping;
    private bool isCheckNull;

    /// <summary>
    /// Local transforms of the child slots named 1 to 20, captured once in init; index i holds slot
    /// i+1, and new symbol clones are placed at these.
    /// </summary>
    private List<Vector3> Positions;
    private List<Vector3> Rotations;
    private List<Vector3> Scales;
    public GameObject s1, s2, s3, s4, s5, s6, s7, s8, s9, s10, s11, s12, s13, s14, s15, s16, s17, s18, s19, s20;

  
    
    private SlotModel m_model;
    /// <summary>
    /// Symbol ids placed when each reel stopped, indexed by reel id minus one; Awake allocates five
    /// lists, covering ids 1 to 5.
    /// </summary>
    private List<List<int>> SymbolStop = new List<List<int>>();

    public float vStopping = 0.2f;
    /// <summary>
    /// Rotation step in degrees per FixedUpdate at the start of a spin.
    /// </summary>
    private float vStart = 18f;
    private float v = 1f;

    /// <summary>
    /// The 20 assigned children in field order; shuffleSymbols and cellSet reorder this list.
    /// </summary>
    private List<GameObject> Symbols = new List<GameObject>();
    /// <summary>
    /// Clones created by the last stop; they are destroyed when the next stop begins.
    /// </summary>
    private List<GameObject> SymbolsReplace = new List<GameObject>();

    /// <summary>
    /// Clears the registry and counters so a new set of reels starts from zero; reels that woke
    /// before this call drop out of the registry.
    /// </summary>
    public static void init() {
        Objects = new List<SlotMovement>();
        count = 0;
        countStop = 0;
        isSpin=false;
    }

    public static void spin() {

        if (isSpin == true)
        {
            return;
        }
        else
        {
            isSpin = true;
        }
        
        for (int i = 0; i < Objects.Count; i++)
        {
            SlotMovement Object = Objects[i];
            Object.onSpin();
        }
    }

    public static void windowSet(List<int> window)
    {
        for (int i = 0; i < window.Count; i++)
        {
            int id = i%count;
            SlotMovement Object = Objects[id];
            if (Object==null) continue;
            Object.cellSet(i+1, window[i]);
        }
    }
    
    /// <summary>
    /// Clones the child named after symbol k and swaps it into the slot for cell pos; dropIndex is
    /// symbolCount plus the cell coordinate's y minus 1, e.g. 10 symbols and y 2 give index 11.
    /// </summary>
    public void cellSet(int pos, int k)
    {
        GameObject newSymbol = (GameObject) (Instantiate(transform.Find(k.ToString()).gameObject));
        if (newSymbol == null)    return;

        int dropIndex = m_model.symbolCount() + m_model.windowToPair(pos).y - 1;
        GameObject dropSymbolGO = transform.Find(k.ToString()).gameObject;
        
        // The slot that held the original child takes the object at dropIndex and that slot's
        // stored transform, and the original is then destroyed so the clone can fill dropIndex.
        for (int i = 0; i < Symbols.Count; i++)
        {
            if (Symbols[i] == dropSymbolGO)
            {
                Symbols[i] = Symbols[dropIndex];
                Symbols[i].transform.localPosition = Positions[i];
                Symbols[i].transform.localEulerAngles = Rotations[i];
                Symbols[i].transform.localScale = Scales[i];

                break;
            }
        }         
        Destroy(dropSymbolGO);
        
        Symbols[dropIndex] = newSymbol;
        newSymbol.SetActive(true);
        newSymbol.name = k.ToString();
        newSymbol.transform.parent = gameObject.transform;
        newSymbol.transform.localPosition = Positions[dropIndex];
        newSymbol.transform.localEulerAngles = Rotations[dropIndex];
        newSymbol.transform.localScale = Scales[dropIndex];
        // The clone is tagged with its one-based cell, and its first AnimPlayer, inactive ones
        // included, goes to game.animSet for that cell.
        Symbol really = newSymbol.GetComponent<Symbol>();
		really.position = pos;
		AnimPlayer anim = newSymbol.GetComponentsInChildren<AnimPlayer>(true)[0];
        game.animSet(pos, anim);
    }


    void Awake()
    {// инициализируем параметры для дальнейших расчетов
        count++;
        Objects.Add(this);
        isStopping = false;
        isSpin = false;
        isCheckNull = false;

        // One stop list for each reel id from 1 to 5.
        SymbolStop.Add(new List<int>());
        SymbolStop.Add(new List<int>());
        SymbolStop.Add(new List<int>());
        SymbolStop.Add(new List<int>());
        SymbolStop.Add(new List<int>());

        Symbols.Add(s1);
        Symbols.Add(s2);
        Symbols.Add(s3);
        Symbols.Add(s4);
        Symbols.Add(s5);
        Symbols.Add(s6);
        Symbols.Add(s7);
        Symbols.Add(s8);
        Symbols.Add(s9);
        Symbols.Add(s10);
        Symbols.Add(s11);
        Symbols.Add(s12);
        Symbols.Add(s13);
        Symbols.Add(s14);
        Symbols.Add(s15);
        Symbols.Add(s16);
        Symbols.Add(s17);
        Symbols.Add(s18);
        Symbols.Add(s19);
        Symbols.Add(s20);
    }

    /// <summary>
    /// Must run after Awake and before a spin: it takes the model from game.model() and records
    /// children 1 to 20's local transforms, which cellSet and the stop code reuse.
    /// </summary>
    public void init(int slotId, float vStoppingSlot)
    {
        id = slotId;
        vStopping = vStoppingSlot;
        m_model = game.model();
        
        transform.eulerAngles = new Vector3(36.0f, 0.0f, 180.0f);

        Positions = new List<Vector3>();
        for (int i = 1; i <= 20; i++)
        {
            Transform s = transform.Find(i.ToString());
            Vector3 pos = s.localPosition;
            Positions.Add(pos);
        }

        Rotations = new List<Vector3>();
        for (int i = 1; i <= 20; i++)
        {
            Transform s = transform.Find(i.ToString());
            Vector3 rot = s.localEulerAngles;
            Rotations.Add(rot);
        }

        Scales = new List<Vector3>();
        for (int i = 1; i <= 20; i++)
        {
            Transform s = transform.Find(i.ToString());
            Vector3 scs = s.localScale;
            Scales.Add(scs);
        }

        shuffleSymbols();
    }

    private void shuffleSymbols() {        // метод тасует символы

        for (int i = 0; i < 20; i++)
        {                
            var tmp = Symbols[i];                      
            // Range(0, 20) gives 0 to 19; each pass swaps the world position and rotation of slot
            // i with a random slot and swaps their list entries, while Positions keeps the
            // transforms captured earlier.
            int rnd = UnityEngine.Random.Range(0, 20);
            if (i == rnd) continue;
            GameObject gameObjectRnd = Symbols[rnd];
            Vector3 tmpRot0 = tmp.transform.eulerAngles;
            Vector3 tmpPos0 = tmp.transform.position;
            Vector3 tmpRot1 = gameObjectRnd.transform.eulerAngles;
            Vector3 tmpPos1 = gameObjectRnd.transform.position;
            tmp.transform.eulerAngles = tmpRot1;
            tmp.transform.position = tmpPos1;
            gameObjectRnd.transform.eulerAngles = tmpRot0;
            gameObjectRnd.transform.position = tmpPos0;
            Symbols[i] = gameObjectRnd;
            Symbols[rnd] = tmp;         
        }
    }

    /// <summary>
    /// The integer Range excludes its upper bound, so rand1 gives 1 to 4 and rand2 gives 6 to
    /// symbolCount-1.
    /// </summary>
    private int rand1() {
        return UnityEngine.Random.Range(1,5);
    }

    private int rand2() {
        return UnityEngine.Random.Range(6,m_model.symbolCount());
    }
        
    /// <summary>
    /// Resets the shared stop counter, gives the stop turn to reel 1, sets full speed and schedules
    /// the first result poll after 0.5 s.
    /// </summary>
    public void onSpin()
    {
        countStop = 0;
        v = vStart;
        idStop = 1;
        Invoke("stopping", 0.5f + id * 0f);

        // Reactivates every Symbol child and hides every AnimHandler object, inactive ones
        // included.
        Symbol[] symbols = GetComponentsInChildren<Symbol>(true);
        for (int i = 0; i < symbols.Length; i++)
        {
            GameObject go = symbols[i].gameObject;
            go.SetActive(true);
        }

        AnimHandler[] anims = GetComponentsInChildren<AnimHandler>(true);
        for (int i = 0; i < anims.Length; i++)
        {
            GameObject go = anims[i].gameObject;
            go.SetActive(false);
        }
    }
    


    private void stopping()
    {        // метод ждёт результат и включает проверку остановки
        if (m_model.result() != null)
        {
            isCheckNull = true;
        }
        else
        {
            // Polls again every 0.1 s until the model holds a result.
            Invoke("stopping", 0.1f);
        }
    }

	private void FixedUpdate()
    {        // метод вызывается каждый кадр, вращает символы, расчитывает остановку и обмен доп. символов 

        if (isSpin || isCheckNull || isStopping)
        {
            Rotate();
        }

        if (id == 5) 
        {
            Debug.Log(Time.fixedDeltaTime+" v="+v+" x="+transform.eulerAngles.x+" y="+transform.eulerAngles.y);
        }
        if (isCheckNull)
        {   //проверка на допустимость запуска остановки     
            // Stopping starts only on this reel's turn and when its orientation is within 2
            // degrees of x 0, wrapping past 358, with y between 178 and 182.
            if ((transform.eulerAngles.x > 358f || transform.eulerAngles.x < 2f)
             && transform.eulerAngles.y > 178f && transform.eulerAngles.y < 182f
             && id == idStop)
            {
                // с этого момента начинается остановка объекта
                isStopping = true; // метка остановки
                isCheckNull = false; // отключаем эту проверку

                StopList = new List<float>(StopListStatic);

                // что насыпать в барабан: уже рассчитанный или случайный массив
                SlotSpinResult res = m_model.result();
                for (int i = 0; i < SymbolsReplace.Count; i++)
                {
                    Destroy(SymbolsReplace[i]);
                }

                int j;
                List<int> stack = new List<int>();
                // rnLeft counts the lead cells before the result rows within the 8 slots 7 to 14,
                // e.g. a 3-symbol result leaves 5.
                int rnLeft = 8-res.reel(id).Count;
                int start = m_model.reel(id).symbolCount()-rnLeft;
                // The stack is the strip's last rnLeft symbols followed by the whole strip, so a
                // match at the strip's start still has lead symbols before it.
                for (int i = 0; i < rnLeft; i++)     // fill left gutter
                {
                    stack.Add(m_model.reel(id).symbol(start+i));
                }
                for (int i = 0; i < m_model.reel(id).symbolCount(); i++)
                {
                    stack.Add(m_model.reel(id).symbol(i));
                }
                // Looks for the result rows as a contiguous run; startAt is the match index minus
                // rnLeft, e.g. with rnLeft 5 a match at 5 gives 0, whose lead cells are the
                // strip's last five.
                int startAt = -1;
                for (int i = rnLeft; i < stack.Count-res.reel(id).Count; i++)
                {
                    bool isEqual = true;
                    for (j = 0; j < res.reel(id).Count; j++)
                    {
                        if (res.reel(id)[j] != stack[i+j])
                        {
                            isEqual = false;
                            break;
                        }
                    }
                    if (isEqual)
                    {
                        startAt = i-rnLeft;
                        break;
                    }
                }
                // When the rows are not found on the strip, the stack becomes the strip's first
                // rnLeft symbols followed by the result rows.
                if (startAt == -1)
                {    //сформируем массив для барабана с заданным рандомом
                    startAt = 0;
                    stack = new List<int>();
                    for (int i = 0; i < rnLeft; i++)     // fill left gutter
                    {
                        stack.Add(m_model.reel(id).symbol(i));
                    }
                    for (int i = rnLeft; i < res.reel(id).Count+rnLeft; i++)
                    {
                        stack.Add(res.reel(id)[i-rnLeft]);
                    }
                }

                j = startAt;
                int k = 1;
                
                SymbolsReplace = new List<GameObject>();
                List<int> SymbolStopLine = new List<int>();
                // Hides slots 7 to 14 and places a clone of each stacked symbol at the stored
                // transform; the first rnLeft clones are lead cells, and the rest, as rows 1
                // upward, get a window position and their animation registered.
                for (int i = 7; i <= 14; i++)
                {
                    Symbols[i-1].SetActive(false);

                    int rnd1 = stack[j];
                    SymbolStopLine.Add(rnd1);
                    GameObject newSymbol = (GameObject) (Instantiate(transform.Find(rnd1.ToString()).gameObject));
                    newSymbol.SetActive(true);
                    newSymbol.name = rnd1.ToString();
                    
                    SymbolsReplace.Add(newSymbol);
                    newSymbol.transform.parent = gameObject.transform;
                    newSymbol.transform.localPosition = Positions[i-1];
                    newSymbol.transform.localEulerAngles = Rotations[i-1];
                    newSymbol.transform.localScale = Scales[i-1];
                    Symbol really = newSymbol.GetComponent<Symbol>();
                    if (k > rnLeft) {
                        int pos = positionCalc(id, k-rnLeft);
						really.position = pos;
						AnimPlayer anim = newSymbol.GetComponentsInChildren<AnimPlayer>(true)[0];
                        game.animSet(pos, anim);
                    }
                    j++;
                    k++;
                }
                // Records the ids placed on this reel, lead cells included.
                SymbolStop[id-1] = SymbolStopLine;

            }

        }

        if (isStopping)
        {    // если остановка началась то проводим эти вычисления
            // With the table used up, the reel halts, hides every Symbol child that is not one of
            // its clones and reports to game.reelStop; the stop that brings countStop up to count
            // calls game.stateActive.
            if (StopList.Count == 0)
            {
                v = 0f;
                isStopping = false;
                isSpin = false;
                countStop++;
                Symbol[] symbols = GetComponentsInChildren<Symbol>(true);
                for (int i = 0; i < symbols.Length; i++)
                {
                    GameObject go = symbols[i].gameObject;
                    if (go == null)    continue;
                    if ((!SymbolsReplace.Contains(go)))
                    {
                        go.SetActive(false);
                    }
                }
                
                game.reelStop(id);

                if (countStop >= count)
                {
                    game.stateActive();
                }
                return;
            } else {
                v = StopList[0];
                // On the second step of this reel's slowdown, the stop turn passes to the next
                // reel id.
                if (StopList.Count == 13)
                {
                    idStop++;
                }
                StopList.RemoveAt(0);
            }

            
        }
        
        
    }
    
    /// <summary>
    /// Gives (3 - row)·reelCount + id, e.g. with 5 reels, reel 2 row 1 gives 12 and row 3 gives 2,
    /// the same numbering createWindowTransform uses.
    /// </summary>
    private int positionCalc(int id, int stroka) {
        return (3-stroka)*m_model.reelCount()+id;
    }
    
    private int symbolStop(int i, out float min) {    // метод вычисляет ближайшую позицию символа для остановки
        Transform s = transform.Find(i.ToString());
        Vector3 v = s.position;
        float y = v.y;
        float z = v.z;
        min = 10000f;
        int p = 0;
        // Distance is |Δy| + |Δz| between the child's position and each stored position; min
        // receives the smallest distance, and the index of that slot is returned.
        for (int k = 0; k < Rotations.Count; k++) {
            Vector3 p0 = Positions[k];
            float n1 = y - p0.y;
            n1 = n1 > 0f ? n1 : -n1;
            float n2 = z - p0.z;
            n2 = n2 > 0f ? n2 : -n2;
            float n = n1 + n2;
            if (min > n) {
                min = n;
                p = k;
            }
        }
        return p;
    }
    
    private int round(float num) {        // округление с дополнением
        int b = (int)num;
        // 2.5 stays 2 and 2.6 becomes 3; negatives truncate toward zero first, so -2.6 gives -2.
        if (((float)b)+0.5f < num) b++;
        return b;
    }
    
	/// <summary>
	/// Called once per FixedUpdate, so v is in degrees per physics step, not per second.
	/// </summary>
	private void Rotate()
    {
        transform.Rotate(new Vector3(v, 0f, 0f)); // здесь собсно и происходит вращение на определённой скорости
	}
    
}

}
