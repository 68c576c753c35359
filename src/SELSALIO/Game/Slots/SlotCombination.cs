/*
 * Builds one paying combination from a data node and registers scatter and bonus flags on the
 * model's symbols. The pay attribute gives the payout, free games and an optional bonus percent.
 * The symbols attribute expands into a list with one entry per required symbol. The positions
 * attribute gives the line numbers the combination applies to. A combination with a single
 * position that covers every window is treated as a scatter. Bonus status is not read from the
 * node and stays off until bonusSet is called.
 */
using UnityEngine;
using SELSALIO.Common;

namespace SELSALIO.Game.Slots
{
	/// <summary>
	/// Парсинг комбинации. 
	/// 
	/// Все комбинации собираются в список SlotModel.combinations()
	/// 
	/// </summary>
	public class SlotCombination
	{
		private int m_id;
		private SlotModel m_model;
		private int m_pay; 
		private int m_freegames;
		public int m_bonusProcent; // % выигрыша, если комбинация bonus
		private System.Collections.Generic.List<int> m_symbols; //SlotSymbols
		private bool m_isScatter;
		private System.Collections.Generic.List<int> m_lines; //скрипты на линиях линии
		private bool m_isReplace;
		private bool m_isLeft, m_isRight;
		private bool m_isBonus;
		private int m_bonusId;
		private int m_chanceId;

		//====================================================================================
		// Init from XML
		//	<combination id="3" 
		//				pay="5:0" 
		//				info="" 
		//				symbols="1:5" 
		//				positions="1,2,3,4,5,6,7,8,9,10,11,12,13,14,15,16,17,18,19,20" 
		//				type="common">
		//				color="0x7B391E">

		//	<combination id="104" pay="900:0" info="" symbols="10:3;12:2" positions="except:1,2" type="replace"/>
		public SlotCombination (LGData data, SlotModel model)
		{
			m_id = data.attrInt ("id");
			m_model = model;
			string pay = data.attrStr ("pay");
			// The pay attribute needs at least two colon-separated parts: "5:0" gives pay 5 and 0
			// free games, and "900:0:10" also gives a bonus percent of 10.
			m_pay = int.Parse (pay.Split (':') [0]);
			m_freegames = int.Parse (pay.Split (':') [1]);
			if(pay.Split(':').Length >= 3) { // если есть % за каждое попадание в игру с бонусом линия
				m_bonusProcent = int.Parse (pay.Split (':') [2]);
			}
			m_symbols = new System.Collections.Generic.List<int> (); 

			string symbols = data.attrStr ("symbols");
			// Each "id:count" pair adds the id count times, so "10:3;12:2" gives [10, 10, 10, 12,
			// 12] and symbolCount() returns 5.
			for (int i = 0; i < symbols.Split (';').Length; i++) {
				int id = int.Parse (symbols.Split (';') [i].Split (':') [0]);
				int count = int.Parse (symbols.Split (';') [i].Split (':') [1]);
				for (int j = 0; j < count; j++) {
					m_symbols.Add (id);
				}
			}
			m_isScatter = false;
			string positions = data.attrStr ("positions");
			m_lines = new System.Collections.Generic.List<int> ();
			// "except:" inverts the list: every index from 1 up to positions().Count - 1 that is
			// not listed is kept, so with Count 21 and "except:1,2" the lines are 3 to 20.
			if (positions.IndexOf ("except") >= 0) {
				string exceps = positions.Split (':') [1];
				string[] exc = exceps.Split (',');
				if (exc.Length > 0) {
					System.Collections.Generic.List<int> ex = new System.Collections.Generic.List<int> ();
					for (int i = 0; i < exc.Length; i++) {
						ex.Add (int.Parse (exc.GetValue (i) as string));
					}
					for (int i = 1; i < model.positions ().Count; i++) {
						if (ex.IndexOf (i) < 0) {
							m_lines.Add (i);
						}
					}
				}
			} else {
				//simple line numbers
				string[] pos = positions.Split (',');
				for (int i = 0; i < pos.Length; i++) {
					m_lines.Add (int.Parse (pos [i]));
				}
			}                                                    
			// Only a single-position combination is checked; if that position has as many coords
			// as the model has windows, every symbol in it is flagged as a scatter on the model.
			if (m_lines.Count == 1) {
				SlotPosition pos = model.position (m_lines [0]);
				if (pos.coords ().Count == model.windowCount ()) {
					//its a scatter 
					m_isScatter = true;
					for (int i = 0; i < m_symbols.Count; i++) {
						SlotSymbol sym = m_model.symbolObject (m_symbols [i]);
						sym.scatterSet (true);
					}
				}
			}
			string ctype = data.attrStr ("type");
			// Type flags are substring tests, so one type string can set several flags, and
			// "common" sets none.
			m_isReplace = ctype.IndexOf ("replace") >= 0;
			m_isLeft = ctype.IndexOf ("left") >= 0;
			m_isRight = ctype.IndexOf ("right") >= 0;
			m_isBonus = false;
		}

		public int id ()
		{
			return m_id;
		}

		public int symbolCount ()
		{
			return m_symbols.Count;
		}

		public int symbol (int i)
		{
			return m_symbols [i];
		}

		public System.Collections.Generic.List<int> symbols ()
		{
			return m_symbols;
		}

		public int pay ()
		{
			return m_pay;
		}

		public int freegames ()
		{
			return m_freegames;
		}

		public bool isScatter ()
		{
			return m_isScatter;
		}

		public bool isReplace ()
		{
			return m_isReplace;
		}

		public bool isBonus ()
		{
			return m_isBonus;
		}

		public bool isLine (int id)
		{
			// Tells whether the given line number is among the parsed positions; it is a linear
			// search of the list.
			return m_lines.IndexOf (id) >= 0;
		}

		public int bonus()
		{
			return m_bonusId;
		}
		
		public int chance() // не бонусная комбинация
		{
			return m_chanceId;
		}

		public bool isLeft ()
		{
			return m_isLeft;
		}
		
		public bool isRight ()
		{
			return m_isRight;
		}
		
		public void bonusSet (int id)
		{
			// Ids 3 and anything above 4 make this a bonus combination and flag each of its
			// symbols as bonus; ids 0, 1, 2, 4 or negatives are only stored as the chance id and
			// leave isBonus() false.
			if (id == 3 || id > 4) {
				m_isBonus = true;
				m_bonusId = id;
				//проверяем комбинацию все ли ее символы бонусные
				for (int i = 0; i < m_symbols.Count; i++) {
					SlotSymbol sym = m_model.symbolObject (m_symbols [i]);
					sym.bonusSet (true);
				}
				
			} else {
				m_chanceId = id;
			}
		}
	}
}
