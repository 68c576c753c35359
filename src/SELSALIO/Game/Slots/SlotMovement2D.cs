/*
 * Animates one reel column of a 2D slot machine, while static members coordinate every reel
 * registered in a shared id-keyed dictionary. spin() starts all reels. Each reel then polls the
 * model for a result, either on a timer staggered by its id or at once when stop() is called, and
 * feeds the result symbols in at the top as objects scroll down and wrap. Move(), driven by
 * Update(), scrolls at constant speed, brakes once the first result symbol passes a threshold,
 * applies a short upward bounce, then snaps symbols to the grid and reports to game. After the
 * last reel reports, the shared spin flag clears and game.stateActive() is called.
 */
using SELSALIO.Common;
using System.Collections.Generic;
using UnityEngine;

namespace SELSALIO.Game.Slots
{
    //Script described to somple 2D machine
    public class SlotMovement2D : MonoBehaviour
    {
        // must be from 1
        public int id;
        //static list to objects machines
        static Dictionary<int, SlotMovement2D> Objects;
        //checking movement
        bool m_isRotating = false;
        /// <summary>
        /// True from the moment a result has been taken from the model until the reel settles;
        /// onStop() skips reels already in this state.
        /// </summary>
        bool m_isCheckNull = false;
        /// <summary>
        /// Braking phase: set once the first result symbol drops below m_yStop, cleared when the
        /// bounce begins.
        /// </summary>
        bool m_isStopping = false;
        /// <summary>
        /// Bounce phase: each frame moves the reel up by the next m_otskokTemp entry instead of
        /// scrolling down.
        /// </summary>
        bool m_isOtskok = false;
        //list to reel symbol
        List<GameObject> m_symbols;
        //list to usefull symbol
        List<GameObject> m_reel;
        //addition symbol to showing delta
        int m_symbolAdditionalCount = 0;
        //access to reel model
        SlotModel m_model;
        //list of result to showing index
        List<int> m_reelResult;
        //index result symbol
        int m_countSymbolStop = 0;
        //last reel index
        int m_indexStop = -1;
        //access to reel model
        SlotReel m_reelModel;
        //index to reelmodel
        int m_indexReelModel = -1;
        //velocity of scroll
        float v;
        /// <summary>
        /// Number of symbol steps used in the stop distance; Start() sets it to 1.
        /// </summary>
        float m_smblStop;
        /// <summary>
        /// Distance the braking is sized for: one symbol step (height plus gap) times m_smblStop,
        /// plus the bounce total.
        /// </summary>
        float m_distanceStop;
        // minimal/start velocity
        float vStart = 25f;
        /// <summary>
        /// Deceleration from v² = 2·a·d, so that from speed v the reel would come to rest over
        /// m_distanceStop.
        /// </summary>
        float m_a;
        /// <summary>
        /// Y below which the tracked stop symbol switches the reel to braking; with m_smblStop at 1
        /// it equals -m_distanceStop.
        /// </summary>
        float m_yStop;
        //size of symbol space
        [SerializeField]
        float m_between;
        //size of symbol
        [SerializeField]
        float m_height;
        /// <summary>
        /// Count of reels that finished this spin; spin() resets it, and reaching Objects.Count
        /// ends the spin.
        /// </summary>
        static int countStop = 0;
        /// <summary>
        /// Makes spin() ignore calls while reels move and stop() ignore calls while idle.
        /// </summary>
        static bool isSpin = false;

        /// <summary>
        /// Upward bounce offsets, applied one per frame; their sum, 0.7, is how far the reel
        /// overshoots its resting row.
        /// </summary>
        static List<float> m_otskok = new List<float> { 0.4f, 0.2f, 0.1f };
        float m_otskokSum;
        /// <summary>
        /// Per-spin copy of m_otskok, consumed from the front during the bounce; an empty list
        /// means the bounce is over.
        /// </summary>
        protected List<float> m_otskokTemp;

        public static void spin()
        {
            if (isSpin)
                return;
            isSpin = true;
            countStop = 0;
            foreach (var o in Objects.Values)
            {
                o.onSpin();
            }
        }

        public static void stop()
        {
            if (!isSpin)
                return;
            foreach (var o in Objects.Values)
            {
                o.onStop();
            }
        }

        /// <summary>
        /// Cell i goes to reel (i % reel count) + 1 as position i + 1, so with 5 reels cells 0 and
        /// 5 both go to reel 1, as positions 1 and 6. A zero entry leaves the cell unchanged, and
        /// every id from 1 to the reel count must be registered.
        /// </summary>
        public static void windowSet(List<int> window)
        {
            for (int i = 0; i < window.Count; ++i)
            {
                var id = (i % Objects.Count) + 1;

                var o = Objects[id];
                if (o == null)
                    continue;
                if (window[i] == 0)
                    continue;
                o.cellSet(i + 1, window[i]);
            }
        }

        /// <summary>
        /// Replaces the object in row p.y with a fresh copy of template k, gives it the old
        /// object's transform, and registers its first AnimPlayer with game under pos before
        /// destroying the old object.
        /// </summary>
        public void cellSet(int pos, int k)
        {
            Debug.Log("cellSet pos=" + pos + " k=" + k);
            GameObject c = Instantiate(symbol(k));
            if (c == null)
                return;

            var p = m_model.windowToPair(pos);
            var i = p.y;
            var c_old = m_reel[i];
            m_reel[i] = c;
            c.SetActive(true);
            c.name = "r" + k.ToString();
            c.transform.parent = gameObject.transform;
            c.transform.localPosition = c_old.transform.localPosition;
            c.transform.localEulerAngles = c_old.transform.localEulerAngles;
            c.transform.localScale = c_old.transform.localScale;
            Symbol sym = c.GetComponent<Symbol>();
            sym.position = pos;
            var anim = c.GetComponentsInChildren<AnimPlayer>(true)[0];
            game.animSet(pos, anim);

            Destroy(c_old);
        }

        //Set initial variables
        void Awake()
        {
            // Each reel registers under its id, which windowSet uses as a 1-based key; a duplicate
            // id overwrites the earlier reel.
            if (Objects == null)
                Objects = new Dictionary<int, SlotMovement2D>();
            Objects[id] = this;
            m_isStopping = false;
            m_isRotating = false;
            m_isOtskok = false;
            // Clears the shared spin flag, so every reel that loads resets it.
            isSpin = false;
            m_isCheckNull = false;
            m_symbols = new List<GameObject>();
            // Collects child templates named 1, 2, 3 and so on until a number is missing; template
            // n backs symbol id n through symbol().
            int i = 1;
            for (; transform.Find(i.ToString()); i++)
            {
                GameObject c = transform.Find(i.ToString()).gameObject;
                m_symbols.Add(c);
            }
            for (i = 0; i < m_symbols.Count; i++)
            {
                // Templates stay hidden and are only cloned; each needs an AnimPlayer child for
                // the [0] lookup.
                m_symbols[i].SetActive(false);
                var anim = m_symbols[i].GetComponentsInChildren<AnimPlayer>(true)[0];
                anim.gameObject.SetActive(false);
            }
        }

        void Start()
        {
            m_model = game.model();
            m_smblStop = 1f;
            m_otskokSum = 0f;

            // Sums the bounce offsets once: 0.4 + 0.2 + 0.1 = 0.7.
            for (int i = 0; i < m_otskok.Count; ++i)
            {
                m_otskokSum += m_otskok[i];
            }

            fillSymbols();
        }
        void fillSymbols()
        {
            // Starts at a random strip position and builds five objects from consecutive strip
            // symbols, wrapping at the end of the strip.
            m_reelModel = m_model.reel(id);
            m_indexReelModel = Random.Range(0, m_reelModel.symbolCount());
            m_reel = new List<GameObject>();
            for (int i = 0; i < 5; ++i)
            {
                var symb = m_reelModel.symbol(m_indexReelModel);
                GameObject c = Instantiate(symbol(symb));
                c.SetActive(true);
                c.name = "r" + symb.ToString();
                Transform tr = c.transform;
                tr.parent = gameObject.transform; //attached to parent object
                tr.localScale = new Vector3(1f, 1f, 1f);
                // Rows are one step apart: i = 0 sits one step above the origin and i = 4 three
                // steps below, giving a hidden row above and below the visible rows at 0, -1 and
                // -2 steps.
                tr.localPosition = new Vector3(0f, (1 - i) * (m_height + m_between), 0f);
                m_reel.Add(c); //Add to List

                m_indexReelModel++;
                if (m_indexReelModel >= m_reelModel.symbolCount())
                    m_indexReelModel = 0;
            }
        }

        protected GameObject symbol(int id)
        {
            // Symbol ids are 1-based: id 1 maps to the first template.
            return m_symbols[id - 1];
        }

        //Start spin of reel
        public void onSpin()
        {
            m_countSymbolStop = 0;
            m_indexStop = -1;
            //Starting counting stop
            v = vStart;
            //null checking false-that's activating check 
            m_isCheckNull = false;
            //rotation true
            m_isRotating = true;

            // A fresh copy is needed each spin because the bounce removes entries from it.
            m_otskokTemp = m_otskok.GetRange(0, m_otskok.Count);

            m_symbolAdditionalCount = 0;
            // Example with a step of 2: the distance is 2 + 0.7 = 2.7, m_yStop is -2.7, and m_a is
            // 25 * 25 / 5.4, about 115.7.
            m_distanceStop = ((m_height + m_between) * m_smblStop) + m_otskokSum;
            m_yStop = -(2 - m_smblStop) * m_distanceStop;
            m_a = vStart * vStart / (2 * m_distanceStop);

            // Staggers result polling by reel: reel 1 after 0.55 s, reel 2 after 0.8 s, and so on
            // at 0.25 s intervals.
            Invoke("stopping", (float)(0.3f + id*0.25f));

            for (int i = 0; i < m_reel.Count; ++i)
            {
                // Restores the plain look of every row object: sprite on, first AnimPlayer's
                // object off.
                var spr = m_reel[i].GetComponent<SpriteRenderer>();
                spr.enabled = true;
                var anim = m_reel[i].GetComponentsInChildren<AnimPlayer>(true)[0];
                anim.gameObject.SetActive(false);
            }
        }
        public void onStop()
        {
            // Acts only on reels still spinning that have not yet taken a result; the pending
            // staggered call is cancelled and the result is polled at once.
            if (m_isRotating && !m_isCheckNull)
            {
                CancelInvoke();
                stopping();
                // A quick stop speeds reels up, lower ids more: with 5 reels, reel 1 runs at 25 *
                // (1.2 + 0.8) = 50 and reel 5 at 30. m_a is recomputed so the braking distance
                // stays the same.
                v = vStart * (1.2f + (float)(Objects.Count - id) / 5);
                m_a = v * v / (2 * m_distanceStop);
            }
        }

        //Function of stopping
        void stopping()
        {
            // Until the model has a result this retries every 0.1 s; m_isCheckNull stays false
            // meanwhile, so onStop() can still step in.
            if (m_model.result() != null)
            {
                m_isCheckNull = true;
                m_reelResult = m_model.result().reel(id);
                m_symbolAdditionalCount = 0;
                // Checks reels 2 to id - 1; each one whose bonus or scatter value reaches 2 adds
                // four extra strip symbols before the result, lengthening this reel's spin.
                for (int i = 2; i < id; ++i)
                {
                    int bonus = m_model.result().stopSoundBonus(i, 0);
                    int scatter = m_model.result().stopSoundScatter(i);
                    if (bonus >= 2 || scatter >= 2)
                    {
                        m_symbolAdditionalCount += 1 + 3;
                    }
                }

            }
            else
            {
                Invoke("stopping", 0.1f); // Call again
            }
        }
        void Update()
        {
            // All four flags are false once the reel rests, so Move() stops running.
            if (m_isRotating || m_isCheckNull || m_isStopping || m_isOtskok)
            {
                Move();
            }
        }
        int positionCalc(int id, int stroka)
        {
            // Maps a visible row to a window position: with 5 reels, row 1 of reel 2 gives 2 * 5 +
            // 2 = 12, and row 3 gives 2.
            return ((3 - stroka) * m_model.reelCount()) + id;
        }

        protected void Move()
        {
            Transform tr;
            // Once the object holding the first result symbol is known, its passing m_yStop
            // switches the reel from constant speed to braking.
            if (!m_isStopping && m_indexStop >= 0)
            {
                tr = m_reel[m_indexStop].transform;
                if (tr.localPosition.y < m_yStop)
                {
                    m_isStopping = true;
                    m_isRotating = false;
                }
            }
            if (m_isStopping)
            {
                // Braking uses 90% of m_a and never drops below speed 1, so the reel keeps moving
                // until it reaches the bounce threshold.
                v -= m_a * Time.deltaTime * 0.9f;
                if (v < 1)
                {
                    v = 1;
                }
            }
            float delta = v * Time.deltaTime;
            if (m_isOtskok)
            {
                // During the bounce the step is a fixed upward offset per frame, not scaled by
                // frame time.
                delta = -m_otskokTemp[0];
                m_otskokTemp.RemoveAt(0);
            }
            for (int i = 0; i < m_reel.Count; ++i)
            {
                tr = m_reel[i].transform;
                tr.localPosition = new Vector3(0f, tr.localPosition.y - delta, 0f);
                // An object falling more than three steps down is recycled to the top by adding
                // five steps, the full height of the five-object loop.
                if (tr.localPosition.y < -3 * (m_height + m_between))
                {
                    Vector3 vec = new Vector3(0f, tr.localPosition.y + 5 * (m_height + m_between), 0f);
                    //Destroy previous symbol
                    Destroy(m_reel[i]);
                    //Update symbol
                    //Checking stop
                    int symb = 2;
                    // Result symbols start only after the extra symbols are used up; from then on
                    // each wrap advances m_countSymbolStop by one.
                    if (m_isCheckNull && m_symbolAdditionalCount == 0)
                    {
                        m_countSymbolStop++;
                    }
                    if (m_countSymbolStop > 0 && m_countSymbolStop <= m_reelResult.Count)
                    {
                        // Results are fed from the last entry backwards, so the last entry enters
                        // first and ends lowest; with 3 results, wraps 1, 2 and 3 take entries 2,
                        // 1 and 0.
                        symb = m_reelResult[m_reelResult.Count - m_countSymbolStop];
                    }
                    else
                    {
                        // Outside the result run the next strip symbol is used, and each such wrap
                        // uses up one extra symbol.
                        if (m_symbolAdditionalCount > 0)
                            m_symbolAdditionalCount--;

                        m_indexReelModel++;
                        if (m_indexReelModel >= m_reelModel.symbolCount())
                            m_indexReelModel = 0;
                        symb = m_reelModel.symbol(m_indexReelModel);
                    }

                        //Creating symbol (it's new - old symbol was deleted in this moment)
                        GameObject c = Instantiate(symbol(symb));
                        c.SetActive(true);
                        c.name = "r" + symb.ToString();
                        tr = c.transform;
                        tr.parent = gameObject.transform;  //attach to parent
                        tr.localScale = new Vector3(1f, 1f, 1f);
                        tr.localPosition = vec;
                        m_reel[i] = c;  //replace staring and visible symbols for reel 
                        if (m_countSymbolStop == 1)
                        {
                            // m_indexStop tracks the object carrying the first result symbol, for
                            // the braking and bounce checks.
                            m_indexStop = i;
                            tr.localScale = new Vector3(1f, 1f, 1f);
                        }
                    if (m_countSymbolStop == 1)
                    {
                        // j is the object directly below the new top object in the cyclic list
                        // order. If the strip symbol at the current index equals the first result
                        // symbol, that object is swapped for a different id: symb + 1, or symb - 1
                        // past the template count, or ±2 when that matches the previous strip
                        // symbol.
                        var j = i + 1;
                        if (j >= m_reel.Count)
                            j = 0;
                        var s = m_reelModel.symbol(m_indexReelModel);
                        if (symb == s)
                        {
                            s = symb + 1;
                            if (s > m_symbols.Count)
                                s = symb - 1;
                            if (s == m_reelModel.symbol(m_indexReelModel - 1))
                            {
                                s = symb + 2;
                                if (s > m_symbols.Count)
                                    s = symb - 2;
                            }
                            vec = m_reel[j].transform.localPosition;
                            c = Instantiate(symbol(s));
                            c.SetActive(true);
                            c.name = "r" + s.ToString();
                            tr = c.transform;
                            tr.parent = gameObject.transform;  //attach to parent
                            tr.localScale = new Vector3(1f, 1f, 1f);
                            tr.localPosition = vec;
                            Destroy(m_reel[j]);
                            m_reel[j] = c;  //replace staring and visible symbols for reel 
                        }
                    }
                    }
                }
            if (m_isStopping)
            {
                tr = m_reel[m_indexStop].transform;
                // Once the stop object falls past its resting row by the bounce total, the bounce
                // starts; the 0.7 of upward steps then brings it back to about -2 steps.
                if (tr.localPosition.y < (-2 * (m_height + m_between) - m_otskokSum))
                {
                    m_isOtskok = true;
                    m_isStopping = false;
                }
            }
            if (m_isOtskok && m_otskokTemp.Count == 0)
            {
                // Rotates the list so the stop object lands at index 3. For example, m_indexStop 1
                // gives i = -2 + 5 = 3, so old objects 3, 4, 0, 1 and 2 fill indices 0 to 4.
                var m_reelOld = m_reel.GetRange(0, m_reel.Count);
                var i = m_indexStop - 3;
                if (i < 0)
                    i = i + m_reelOld.Count;
                for (var j = 0; j < m_reelOld.Count; ++j)
                {
                    if (i + j < m_reelOld.Count)
                    {
                        m_reel[j] = m_reelOld[i + j];
                    } else
                    {
                        m_reel[j] = m_reelOld[i + j - m_reelOld.Count];
                    }
                }
                for (var j = 0; j < m_reel.Count; ++j)
                {
                    // Snaps every object to its exact row, removing drift from frame timing, with
                    // index 3 on the bottom visible row.
                    tr = m_reel[j].transform;
                    tr.localPosition = new Vector3(0f, (1 - j) * (m_height + m_between), 0f);
                }
                // Only indices 1 to 3, the visible rows, get window positions and animation
                // registration.
                for (int j = 1; j < m_reel.Count - 1; ++j)
                {
                    GameObject gameObj = m_reel[j];
                    var p = positionCalc(id, j);
                    Symbol sym = gameObj.GetComponent<Symbol>();
                    sym.position = p;
                    var anim = gameObj.GetComponentsInChildren<AnimPlayer>(true)[0];
                    game.animSet(p, anim);
                }
                m_isOtskok = false;
                m_isStopping = false;
                m_isCheckNull = false;
                // The last reel to finish clears the shared spin flag and hands control back to
                // game.
                countStop++;
                game.reelStop(id);
                if (countStop >= Objects.Count)
                {
                    isSpin = false;
                    game.stateActive();
                }
            }
        }
    }
}
