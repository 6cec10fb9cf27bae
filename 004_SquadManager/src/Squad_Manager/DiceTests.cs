/*
 * Provides a dice window with four tabs (success, opposed and extended tests, plus a free throw).
 * Each tab reads its numeric fields, hands them to DicePoolServiceProvider.DicePool and writes
 * formatted lines into the single result list listSuc. Attribute, skill, edge and modifier fields
 * are mirrored across the success, opposed and extended tabs through ValueChanged handlers. The
 * success tab also keeps a total pool field in step with its parts through updateSuccessTotalPool,
 * with a static flag that stops recursion. Other classes can attach a Character with charUsesEdge,
 * which swaps the manual edge fields for checkboxes fed by that character's edge events, or
 * preload a test with one of the prepareTest overloads.
 */
using System;
using System.Data;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;


namespace Squad_Manager
{
	using DPSP = DicePoolServiceProvider;
	/// <summary>
	/// DiceTests implements a simple dice service provider
	/// publishes public methods to all accessible classes
	/// and to the user a button to test the functionality of
	/// the service provider
	/// </summary>
	public partial class DiceTests : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button buttonClose;
		private System.Windows.Forms.TabControl tabControl1;
		private System.Windows.Forms.TabPage tabSuccessTest;
		private System.Windows.Forms.TabPage tabOpposedTest;
		private System.Windows.Forms.TabPage tabExtendedTest;
		private System.Windows.Forms.Button buttonRoll;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.NumericUpDown numSucTarget;
		private System.Windows.Forms.NumericUpDown numSucEdge;
		private System.Windows.Forms.NumericUpDown numSucMod;
		private System.Windows.Forms.NumericUpDown numSucSkill;
		private System.Windows.Forms.NumericUpDown numSucAttr;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.ListBox listSuc;
		private System.Windows.Forms.Label label11;
		private System.Windows.Forms.NumericUpDown numOppEdgeA;
		private System.Windows.Forms.NumericUpDown numOppModA;
		private System.Windows.Forms.NumericUpDown numOppSkillA;
		private System.Windows.Forms.NumericUpDown numOppAttrA;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.Label label9;
		private System.Windows.Forms.Label label10;
		private System.Windows.Forms.NumericUpDown numOppEdgeB;
		private System.Windows.Forms.NumericUpDown numOppSkillB;
		private System.Windows.Forms.NumericUpDown numOppAttrB;
		private System.Windows.Forms.Label label12;
		private System.Windows.Forms.NumericUpDown numExtTarget;
		private System.Windows.Forms.NumericUpDown numExtEdge;
		private System.Windows.Forms.NumericUpDown numExtMod;
		private System.Windows.Forms.NumericUpDown numExtSkill;
		private System.Windows.Forms.NumericUpDown numExtAttr;
		private System.Windows.Forms.Label label13;
		private System.Windows.Forms.Label labelExtEdge;
		private System.Windows.Forms.Label label15;
		private System.Windows.Forms.Label label16;
		private System.Windows.Forms.Label label17;
		private System.Windows.Forms.CheckBox checkExtRush;
		private System.Windows.Forms.ComboBox comboExtTime;
		private System.Windows.Forms.Label label18;
		private System.Windows.Forms.NumericUpDown numExtTime;
		private System.Windows.Forms.NumericUpDown numOppModB;
		/// <summary>
		/// Container owning designer components such as toolTipTimer; disposed in Dispose.
		/// </summary>
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.LinkLabel linkModifiers;
		private System.Windows.Forms.TabPage tabFreeThrow;

		/// <summary>
		/// Character whose edge pool drives the edge checkboxes; null means every roll takes edge
		/// from the manual numeric fields instead.
		/// </summary>
		private Character m_usingEdge;
		/// <summary>
		/// Created once in the constructor and kept, so that the identical delegate instance can
		/// later be removed from a previous character's OnEdgeChange in charUsesEdge.
		/// </summary>
		private CharacterEdgeChangedEventHandler m_edgeChangedHandler;

		/// <summary>
		/// Displays a special, prettier tooltip in case
		/// the user wants to do a roll with a skill of 0
		/// </summary>
		private System.Windows.Forms.Label betterToolTip;

		/// <summary>
		/// Keeps track of the personal modifiers the user
		/// enters via the gui
		/// </summary>
		private int personalModifier;

		/// <summary>
		/// Guards against re-entrant updates of the pool fields
		/// </summary>
		private static bool weAreInCBChange = false;

		private System.Windows.Forms.Label labelSucEdge;
		private System.Windows.Forms.Timer toolTipTimer;
		private System.Windows.Forms.NumericUpDown numFreeNum;
		private System.Windows.Forms.Label label19;
		private System.Windows.Forms.CheckBox checkBox1;
		private System.Windows.Forms.CheckBox checkFreeSort;
		private System.Windows.Forms.LinkLabel linkSucEdge;
		private System.Windows.Forms.CheckBox checkSucEdge;
		private System.Windows.Forms.LinkLabel linkExtEdge;
		private System.Windows.Forms.CheckBox checkExtEdge;
		private System.Windows.Forms.LinkLabel linkOppEdge;
		private System.Windows.Forms.CheckBox checkOppEdge;
		private System.Windows.Forms.NumericUpDown numSucTotalPool;
		private System.Windows.Forms.Label label4;
		/// <summary>
		/// Fill-docked label built in initShutter rather than by the designer; it starts hidden and
		/// is handed to the main form through Form1.registerShutter.
		/// </summary>
		private Label shutter;


		/// <summary>
		/// The edge handler and the shutter are set up before InitializeComponent, so the shutter
		/// is added to Controls and registered with Form1 before any designer control exists;
		/// Form1.getInstance must already return the main form at this point.
		/// </summary>
		public DiceTests()
		{
			m_usingEdge = null;

			m_edgeChangedHandler = new CharacterEdgeChangedEventHandler(charEdgeChanged);

			initShutter();

			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}


		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}


		/// <summary>
		/// Rolls a success test with the values entered by the user
		/// </summary>
		private void rollSuccessTest()
		{
			DPSP.TestResult res = null;

			int dice_number;
			string poolContent = null;
			string line = null;
			int normalMod = 0;
			int tmpEdge = 0;

			int attr = decimal.ToInt32( this.numSucAttr.Value );
			int skill = decimal.ToInt32( this.numSucSkill.Value );
			int edge = decimal.ToInt32( this.numSucEdge.Value );

			// With a character attached, the manual edge field is ignored. Edge stays 0 unless the
			// checkbox is ticked and useEdge() returns true, in which case the character's EDG
			// value is used; because && short-circuits, useEdge() is only called when the box is
			// ticked.
			if (m_usingEdge != null)
			{
				edge = 0;
				if (checkSucEdge.Checked && m_usingEdge.useEdge())
				{
					edge = m_usingEdge.getAttributeValue(Attribute.Type.EDG, false);
				}
			}

			int mod = decimal.ToInt32( this.numSucMod.Value );
			int target = decimal.ToInt32( this.numSucTarget.Value );

			// The roll itself happens in the service provider; everything after this only formats
			// res into listSuc.
			res = DicePoolServiceProvider.DicePool.rollSuccessTest( attr, skill, target, edge, mod );

			/* and print to list box */
			this.listSuc.Items.Clear();
			this.listSuc.Items.Add( String.Format( "{0} + {1} ({2}) Erfolgsprobe:", attr, skill, target ) );

			// A line is printed for a real success or when successCanBeBought is set; in the
			// bought case the count shown is totalDiceRolled / 4 in integer division, e.g. 11 dice
			// gives 2.
			if( res.wasSuccess || res.successCanBeBought )
			{
				// only update the int if necessary
				if( res.wasSuccess )
				{
					string critSuc;
					if ( res.wasCriticalSuccess )
					{
						critSuc = " Herausragender";
					}
					else
					{
						critSuc = "";
					}
					line = String.Format(" ==={0} Erfolg! === ", critSuc );
				}
					// user didn't have enough edge so he/she could
					// buy another success
				else
				{
					line = String.Format("Erfolg wurde gekauft. ({0} Erfolge für je 4 Würfel)", res.totalDiceRolled / 4);
				}
				this.listSuc.Items.Add( line );
			}

				// Handle Glitches
			if( res.wasGlitch )
			{
				string critGlitch;
				if ( res.wasCriticalGlitch )
				{
					critGlitch = "Kritischer ";
				}
				else
				{
					critGlitch = "";
				}
				this.listSuc.Items.Add( String.Format( "{0}Patzer!", critGlitch ) );
			}

				// update overall situation to the user
			string andEdge;
			// The suffix depends on the edge value actually passed to the roll, so with a
			// character attached it appears only when edge was spent.
			if ( edge > 0 )
			{
				andEdge = " und Edge";
			}
			else
			{
				andEdge = "";
			}

			this.listSuc.Items.Add( String.Format( "Mit insgesamt {0} Würfeln{1}", res.totalDiceRolled, andEdge ) );

			// Negative net hits are displayed as 0.
			if (res.netHits > 0)
			{
				normalMod = res.netHits;
			}
			else
			{
				normalMod = 0;
			}

			this.listSuc.Items.Add( String.Format( "wurden {0} Nettoerfolge erzielt.", normalMod ) );

				// print out the array of result variables onto the listbox,
				// print an '6' for each exploded corresponding sixers position
			if( res.singleDice != null )
			{
				this.listSuc.Items.Add( " === Ergebnisse === " );

				// Sort followed by Reverse yields descending order; this reorders res.singleDice
				// in place.
				System.Array.Sort( res.singleDice );
				System.Array.Reverse( res.singleDice );

				for ( int dice_i = 0; dice_i < res.singleDice.Length; dice_i ++ )
				{

					dice_number = res.singleDice[dice_i];

					// Values above 6 stand for a six that exploded with edge and are split into a
					// leading 6 plus further chunks of at most 6, e.g. 15 becomes "6 + 6 + 3
					// (Edge)" and 12 becomes "6 + 6 (Edge)".
					if ( dice_number <= 6 )
					{
						this.listSuc.Items.Add( dice_number.ToString() );
					}
					else
					{
						poolContent = "6";

						dice_number = dice_number - 6;

						// Each pass appends the smaller of the remainder and 6, then subtracts 6,
						// so the loop stops once the remainder is used up.
						while ( dice_number > 0 ) 
						{
							if ( dice_number > 6 )
							{
								tmpEdge = 6;
							}
							else
							{
								tmpEdge = dice_number;
							}

							poolContent = poolContent + String.Format( " + {0}", tmpEdge );

							dice_number = dice_number - 6;
						}

						poolContent = poolContent + " (Edge)";

						this.listSuc.Items.Add( poolContent );
					}
				}
			}
		}


		/// <summary>
		/// Do an opposed test
		/// </summary>
		private void rollOpposedTest()
		{
			DPSP.TestResult res = null;

				// chars could be players or npc that => their attributes and dice are unknown
			int chars_dice_i;
			int chars_dice_number;

			string poolContentCharA = null;
			string poolContentCharB = null;

			int[] charA_sorted_dice = null;
			int[] charB_sorted_dice = null;

			int tempEdge = 0;

			int attrA = decimal.ToInt32( numOppAttrA.Value );
			int skillA = decimal.ToInt32( numOppSkillA.Value );
			int edgeA = decimal.ToInt32( numOppEdgeA.Value );

			// Only character A can draw edge from the attached character; B's edge always comes
			// from numOppEdgeB.
			if (m_usingEdge != null)
			{
				edgeA = 0;
				if (checkOppEdge.Checked && m_usingEdge.useEdge())
				{
					edgeA = m_usingEdge.getAttributeValue(Attribute.Type.EDG, false);
				}
			}

			int attrB = decimal.ToInt32( numOppAttrB.Value );
			int skillB = decimal.ToInt32( numOppSkillB.Value );
			int edgeB = decimal.ToInt32( numOppEdgeB.Value );

			int modA = decimal.ToInt32( numOppModA.Value );
			int modB = decimal.ToInt32( numOppModB.Value );

			res = DicePoolServiceProvider.DicePool.rollOpposedTest( attrA, skillA, edgeA, attrB, skillB, edgeB, modA, modB );

				/* update the listbox with the results of the test */
			listSuc.Items.Clear();

			listSuc.Items.Add( String.Format( "{0} + {1} gegen {2} + {3} vergleichende Probe:",
											  attrA, skillA, attrB, skillB ) );

			// A win is checked before B; if neither flag is set the test is shown as a tie and no
			// net hits are printed.
			if ( res.charAwins )
			{
				listSuc.Items.Add( " === Charakter A gewinnt === " );
			}
			else if ( res.charBwins )
			{
				listSuc.Items.Add( " === Charakter B gewinnt === " );
			}
			else
			{
				listSuc.Items.Add( "Unentschieden" );
			}

			if ( res.charAwins || res.charBwins )
			{
				listSuc.Items.Add( String.Format( "{0} Nettoerfolge", res.netHits ) );

				if( res.wasCriticalSuccess )
				{
					listSuc.Items.Add( "Herausragender Erfolg!" );
				}
			}

			listSuc.Items.Add( " === Ergebnisse === " );

			// res.singleDice holds A's charATotalDice results first, followed by B's
			// charBTotalDice results, so it must hold at least their sum; the two loops copy each
			// side into its own array so each can be sorted separately.
			charA_sorted_dice = new int[ res.charATotalDice ];
			charB_sorted_dice = new int[ res.charBTotalDice ];

			for ( chars_dice_i = 0; chars_dice_i < res.charATotalDice; chars_dice_i ++ )
			{
				charA_sorted_dice[ chars_dice_i ] = res.singleDice[ chars_dice_i ];
			}

			for ( chars_dice_i = 0; chars_dice_i < res.charBTotalDice; chars_dice_i ++ )
			{
				charB_sorted_dice[ chars_dice_i ] = res.singleDice[ chars_dice_i + res.charATotalDice ];
			}

			// Each side is sorted descending on its own, leaving res.singleDice untouched.
			System.Array.Sort( charA_sorted_dice );
			System.Array.Reverse( charA_sorted_dice );
			System.Array.Sort( charB_sorted_dice );
			System.Array.Reverse( charB_sorted_dice );

				// print out the array of result variables into the listbox,
				// print an '6' for each exploded sixers array index

			listSuc.Items.Add( "Charakter A:" );

			for ( chars_dice_i = 0; chars_dice_i < charA_sorted_dice.Length; chars_dice_i ++ )
			{
				chars_dice_number = charA_sorted_dice[chars_dice_i];

				// Same exploded-six formatting as in rollSuccessTest, e.g. 8 becomes "6 + 2
				// (Edge)".
				if ( chars_dice_number <= 6 )
				{
					this.listSuc.Items.Add( chars_dice_number.ToString() );
				}
				else
				{
					poolContentCharA = "6";

					chars_dice_number = chars_dice_number - 6;

					while ( chars_dice_number > 0 ) 
					{
						if ( chars_dice_number > 6 ) 
						{
							tempEdge = 6;
						}
						else
						{
							tempEdge = chars_dice_number;
						}

						poolContentCharA = poolContentCharA + String.Format( " + {0}", tempEdge );

						chars_dice_number = chars_dice_number - 6;
					}

					poolContentCharA = poolContentCharA + " (Edge)";

					this.listSuc.Items.Add( poolContentCharA );
				}
			}

			listSuc.Items.Add( "Charakter B:");

			for ( chars_dice_i = 0; chars_dice_i < charB_sorted_dice.Length; chars_dice_i ++ )
			{
				chars_dice_number = charB_sorted_dice[chars_dice_i];

				// Character B's dice are split the same way.
				if ( chars_dice_number <= 6 )
				{
					this.listSuc.Items.Add( chars_dice_number.ToString() );
				}
				else
				{
					poolContentCharB = "6";

					chars_dice_number = chars_dice_number - 6;

					while ( chars_dice_number > 0 ) 
					{
						if ( chars_dice_number > 6 ) 
						{
							tempEdge = 6;
						}
						else
						{
							tempEdge = chars_dice_number;
						}

						poolContentCharB = poolContentCharB + String.Format( " + {0}", tempEdge );

						chars_dice_number = chars_dice_number - 6;
					}

					poolContentCharB = poolContentCharB + " (Edge)";

					this.listSuc.Items.Add( poolContentCharB );
				}
			}
		}


		/// <summary>
		/// Calculate the result of an extended test
		/// </summary>
		private void rollExtendedTest()
		{
			DPSP.TestResult res;

			int i;
			int cycles;
			string line = null;
			string displayTime = null;

			res = null;
			line = null;
			displayTime = null;

			int attr = decimal.ToInt32( numExtAttr.Value );
			int skill = decimal.ToInt32( numExtSkill.Value );
			int edge = decimal.ToInt32( numExtEdge.Value );

			// Edge follows the same rule as in the success test, using checkExtEdge.
			if (m_usingEdge != null)
			{
				edge = 0;
				if (checkExtEdge.Checked && m_usingEdge.useEdge())
				{
					edge = m_usingEdge.getAttributeValue(Attribute.Type.EDG, false);
				}
			}

			int mod = decimal.ToInt32( numExtMod.Value );
			int target = decimal.ToInt32( numExtTarget.Value );
			// intervals is the length of one interval in the unit typed or picked in comboExtTime;
			// numExtTime's minimum of 1 keeps it positive.
			int intervals = decimal.ToInt32( numExtTime.Value );
			displayTime = comboExtTime.Text;

			bool rush = checkExtRush.Checked;

			// A target below 1 shows a message and skips the roll, so res stays null and nothing
			// else is printed.
			if ( target < 1 )
			{
				listSuc.Items.Clear();
				listSuc.Items.Add( "Mindestwurf für eine ausgedehnte Probe sollte größer als 0 sein...");
			}
			else
			{
				res = DicePoolServiceProvider.DicePool.rollExtendedTest( attr, skill, edge, target, rush, mod );

				listSuc.Items.Clear();
				listSuc.Items.Add( String.Format( "{0} + {1} ({2}, {3} {4}) ausgedehnte Probe:",
												  attr, skill, target, intervals, displayTime ) );

				// Elapsed time is the number of intervals needed times the interval length, e.g. 4
				// intervals of 3 gives 12.
				if ( res.wasSuccess )
				{
					listSuc.Items.Add( String.Format( "Erfolg nach {0} {1}",
													  res.numberOfIntervalsNeeded * intervals, displayTime ) );
				}
				else
				{
					int timeUsed = res.numberOfIntervalsNeeded * intervals;
					// In this branch a rushed job halves the time and rounds up, e.g. 5 units
					// become 3.
					if(rush)
						timeUsed = (int) Math.Ceiling((double) timeUsed / 2.0);
					string glitch;
					if ( res.wasCriticalGlitch )
					{
						glitch = "kritischen ";
					}
					else
					{
						glitch = "";
					}

					listSuc.Items.Add( String.Format( "Abbruch nach {0} {1} wegen einem {2}Patzer",
													  timeUsed, displayTime, glitch ) );
				}

				listSuc.Items.Add( " === Einzelergebnisse === " );

				// One line per interval; a negative hit count marks an interval in which a glitch
				// cost a die.
				for ( i=0; i<res.hitsPerInterval.Length; i++ )
				{
					int hits = res.hitsPerInterval[i];

					line = String.Format( "Intervall {0}: {1}", i+1, hits );
					if (hits < 0)
					{
						line = line + " (Patzer: -1W6)";
					}
					listSuc.Items.Add( line );
				}
			}
		}


		/// <summary> 
		/// Free throw 
		/// </summary>
		private void rollFreeThrow()
		{
			string[] freeResults = null;

			// numFreeNum has a minimum of 1, so at least one die is rolled.
			int num = decimal.ToInt32(numFreeNum.Value);
			freeResults = new string[num];

			for(int dice_i=0; dice_i<num; dice_i++)
			{
				int result = DicePoolServiceProvider.DicePool.rollSingleDie();
				freeResults[dice_i] = result.ToString();
			}

			// The results are strings, so Sort compares them as text; descending text order
			// matches numeric order only while all results have the same number of digits.
			if(checkFreeSort.Checked)
			{
				Array.Sort(freeResults);
				Array.Reverse(freeResults);
			}

			listSuc.Items.Clear();
			listSuc.Items.AddRange(freeResults);
		}



		/// <summary>
		/// Handler for the attached character's OnEdgeChange, also called directly by charUsesEdge.
		/// The name, rem and total fill the text from resource key DiceTests_CharUsesEdge; after
		/// each change all three checkboxes are unticked and disabled once rem reaches 0.
		/// </summary>
		private void charEdgeChanged(int rem, int total)
		{
			string name = null;
			string temp = null;
			System.Resources.ResourceManager resLoader = null;

			resLoader = new System.Resources.ResourceManager("Squad_Manager.Texts",System.Reflection.Assembly.GetExecutingAssembly());

			name = m_usingEdge.Name;

			// Names longer than 13 characters are cut to 12 plus "...", e.g. a 14-character name
			// is shown as 15 characters.
			if(name.Length > 13) // if the name is too long, the tooltip cannot display it all... ;)
				name = name.Substring(0, 12) + "...";

				// update things accordingly

				// success
			temp = String.Format(resLoader.GetString("DiceTests_CharUsesEdge"), name, rem, total);
			checkSucEdge.Text = temp;
			// Unticking raises checkSucEdge_CheckedChanged if the box was ticked, which rebuilds
			// the total pool without the edge.
			checkSucEdge.Checked = false;
			checkSucEdge.Enabled = (rem>0);

				// opposed
			checkOppEdge.Text = temp;
			checkOppEdge.Checked = false;
			checkOppEdge.Enabled = (rem>0);

				// Extended
			checkExtEdge.Text = temp;
			checkExtEdge.Checked = false;
			checkExtEdge.Enabled = (rem>0);
		}



		/// <summary>
		/// Updates the pool size if something changed
		/// in Manual Mode
		/// </summary>
		private void updateSuccessTotalPool(bool createTotalFromParts)
		{
			// Writes to numeric fields below raise their ValueChanged handlers, which call back
			// into this method; the flag makes those nested calls return at once, so only the
			// outer call decides the values. Being static, the flag is shared by every DiceTests
			// instance.
			if(weAreInCBChange)
				return;
			weAreInCBChange = true;

			int zero = 0, one = 1;

			int edge = System.Convert.ToInt32(numSucEdge.Value);
			// With a character attached and its box ticked, edge is the EDG attribute or, under
			// the OnlyUseRemainingEdgeDice house rule, the character's remaining edge.
			if(m_usingEdge != null && checkSucEdge.Checked)
			{ // edge either remaining or total as selected by user
				edge = m_usingEdge.getAttributeValue(Attribute.Type.EDG);
				if(HouseRules.isInEffect(HouseRules.Rules.OnlyUseRemainingEdgeDice))
					edge = m_usingEdge.getRemainingEdge();
			}

			int skill = System.Convert.ToInt32(numSucSkill.Value);
			// A skill of 0 is counted as -1, so it removes a die from the pool rather than adding
			// none.
			if (skill == 0)
				skill = -1; // we will substract one later on...

			int attrib = System.Convert.ToInt32(numSucAttr.Value);
			int mod = System.Convert.ToInt32(numSucMod.Value);

			int computed_total = skill + attrib + mod; // the sum, excluding edge
			// If skill, attribute and modifier sum to 0 or less, the pool is edge alone, e.g.
			// skill 0 (counted -1), attribute 1 and modifier 0 give 0, so the total equals edge.
			if(computed_total > 0) // normal case
			{
				computed_total += edge;
			}
			else // case of fighting in a darkened room or such
			{
				computed_total = edge; // reset to only edge
			}

			decimal update;
			// Forward direction, e.g. skill 3, attribute 4, modifier -2 and edge 2 give 5 + 2 = 7
			// in numSucTotalPool.
			if(createTotalFromParts) // change defining parts to match the new total
			{
				// create a total from skill+attr+mod+edge

				update = computed_total;
				numSucTotalPool.Value = update;
			}
			else // create the partants from a given total
			{
				// change skill+attr+mod+edge so that they create the given total

				int total = System.Convert.ToInt32(numSucTotalPool.Value);

				// power nice gamers inoffically;
				// (forget edge if not needed and people activate checkboxes)
				if(total < edge) // too low
				{
					update = zero;
					numSucEdge.Value = update;
					checkSucEdge.Checked = false; // may annoy users but schenks necessary to be nice in success tests
					edge = 0;
				}

				// The modifier takes up the difference, e.g. total 10 with attribute 4, skill 3
				// and edge 2 gives 1. With skill 0 (counted -1), total 6, attribute 4 and edge 0
				// give 3; skill is then raised to 1 and 2 taken off, leaving 1, and 4 + 1 + 1 = 6.
				int mods = total - (attrib + skill + edge);
				if(skill <= 0) // if skill was zero or negative...
				{
					update = one;
					numSucSkill.Value = update;
					mods -= 2;
				}
				
				// The modifier is clamped to numSucMod's range of -30 to 30, so totals needing a
				// larger modifier are not reached exactly.
				update = Math.Max(numSucMod.Minimum, Math.Min(numSucMod.Maximum, mods));
				numSucMod.Value = update;
			}

			weAreInCBChange = false;
		}


		/// <summary>
		/// Adds a panel over the rest of the gui that
		/// shows a message if the user tries to make
		/// the rest of the gui visible (but it's invisible)
		/// </summary>
		private void initShutter()
		{
			// This form does not change the label's visibility itself; it only adds it to Controls
			// and hands it to Form1.registerShutter.
			shutter = new Label();
			shutter.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			shutter.Text = "'B' drücken, um die Oberfläche wieder sichtbar zu machen...";
			shutter.Dock = System.Windows.Forms.DockStyle.Fill;
			shutter.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			shutter.Visible = false;

			this.Controls.Add(shutter);
			Form1 parent = Form1.getInstance();
			parent.registerShutter(shutter);
		}


		#region dice service provider
		/// <summary>
		/// Allows external classes to register character's edge pool
		/// </summary>
		public void charUsesEdge(Character c)
		{
			// Detaching from the previous character first means that replacing or clearing it
			// stops that character's edge changes from updating this window.
			if(m_usingEdge != null)
				m_usingEdge.OnEdgeChange -= m_edgeChangedHandler;

			m_usingEdge = c;

			// Passing null, as the linkSucEdge, linkOppEdge and linkExtEdge handlers do, brings
			// back the manual edge fields and resets personalModifier to 0.
			if(c != null)
			{ // show checkboxes, hide custom stuff
				numSucEdge.Visible = false;
				this.labelSucEdge.Visible = false;
				numOppEdgeA.Visible = false;
				numExtEdge.Visible = false;
				this.labelExtEdge.Visible = false;

				checkSucEdge.Visible = true;
				linkSucEdge.Visible = true;
				checkOppEdge.Visible = true;
				linkOppEdge.Visible = true;
				checkExtEdge.Visible = true;
				linkExtEdge.Visible = true;

				m_usingEdge.OnEdgeChange += m_edgeChangedHandler;
					// Called once directly, so the checkbox texts and enabled state reflect the
					// new character without waiting for an edge event.
					charEdgeChanged(m_usingEdge.getRemainingEdge(), m_usingEdge.getAttributeValue(Attribute.Type.EDG, false));
			}
			else	
			{ // show custom stuff, hide checkboxes
				numSucEdge.Visible = true;
				this.labelSucEdge.Visible = true;
				numOppEdgeA.Visible = true;
				numExtEdge.Visible = true;
				this.labelExtEdge.Visible = true;

				checkSucEdge.Visible = false;
				linkSucEdge.Visible = false;
				checkOppEdge.Visible = false;
				linkOppEdge.Visible = false;
				checkExtEdge.Visible = false;
				linkExtEdge.Visible = false;

				personalModifier = 0;
			}
		}

		/// <summary>
		/// Allows external classes to find out about a possible
		/// connection to a character.
		/// </summary>
		/// <returns></returns>
		public Character getConnectedChar()
		{
			// Returns the attached character, or null while edge comes from the manual fields.
			Character res = m_usingEdge;
			return res;
		}

		/// <summary>
		/// Prepares an opened dice simulator to rollExtendedTest
		/// some preset test results.
		/// </summary>
		/// <param name="attribute"></param>
		/// <param name="skill"></param>
		/// <param name="edge"></param>
		/// <param name="modifiers">must be supplied here as
		/// more dynamic modifiers can be entered in the test windows later</param>
		/// <param name="target"></param>
		/// <param name="rushTheJob"></param>
		public void prepareTest(int attribute, int skill, int edge, int modifiers, int target, bool rushTheJob)
		{
			// Each assignment goes through the NumericUpDown setter, which throws
			// ArgumentOutOfRangeException outside the field's range (e.g. a target above 40) and
			// raises ValueChanged, mirroring values to the other tabs. personalModifier keeps the
			// preset modifier so linkModifiers_LinkClicked can add situational modifiers on top of
			// it.
			this.switchToTest(DPSP.TestResult.testType.EXTENDED);

			numExtAttr.Value = attribute;
			numExtSkill.Value = skill;
			numExtEdge.Value = edge;
			this.personalModifier = modifiers;
			numExtMod.Value = modifiers;
			numExtTarget.Value = target;
			checkExtRush.Checked = rushTheJob;

			return;
		}

		/// <summary>
		/// Prepares an opened dice simulator to rollOpposedTest
		/// some preset test results.
		/// </summary>
		/// <param name="attributeA"></param>
		/// <param name="skillA"></param>
		/// <param name="edgeA"></param>
		/// <param name="attributeB"></param>
		/// <param name="skillB"></param>
		/// <param name="edgeB"></param>
		/// <param name="modA"></param>
		/// <param name="modB"></param>
		public void prepareTest(int attributeA, int skillA, int edgeA, int attributeB, int skillB, int edgeB, int modA, int modB)
		{
			// Only A's fields copy their values to the other tabs; B's fields have no mirroring
			// handlers.
			this.switchToTest(DPSP.TestResult.testType.OPPOSED);

			this.numOppAttrA.Value = attributeA;
			this.numOppSkillA.Value = skillA;
			this.numOppEdgeA.Value = edgeA;

			this.numOppAttrB.Value = attributeB;
			this.numOppSkillB.Value = skillB;
			this.numOppEdgeB.Value = edgeB;

			this.numOppModA.Value = modA;
			this.numOppModB.Value = modB;

			return;
		}

		/// <summary>
		/// Prepares an opened dice simulator to rollSucceessTest
		/// some preset test results.
		/// </summary>
		/// <param name="attribute"></param>
		/// <param name="skill"></param>
		/// <param name="edge"></param>
		/// <param name="modifiers"></param>
		/// <param name="target"></param>
		public void prepareTest(int attribute, int skill, int edge, int modifiers, int target)
		{
			// Setting these fields also recomputes numSucTotalPool through their ValueChanged
			// handlers.
			switchToTest(DPSP.TestResult.testType.SUCCESS);

			numSucAttr.Value = attribute;
			numSucSkill.Value = skill;
			numSucEdge.Value = edge;
			personalModifier = modifiers;
			numSucMod.Value = modifiers;
			numSucTarget.Value = target;

			return;
		}


		/// <summary>
		/// Event raised when clicking the big green roll button.
		/// Decides in which tab page the user currently resides
		/// and then rolls the corresponding test.
		/// </summary>
		private void buttonRoll_Click(object sender, System.EventArgs e)
		{
			// Dispatches by the selected tab page object; if none matches, nothing is rolled.
			if( tabControl1.SelectedTab == tabSuccessTest )
			{
				// rolling a success test
				rollSuccessTest();
			}
			else if ( tabControl1.SelectedTab == tabOpposedTest )
			{
				// rolling an opposes test
				rollOpposedTest();
			}
			else if ( tabControl1.SelectedTab == tabExtendedTest )
			{
				// rolling a extended test
				rollExtendedTest();
			}
			else if ( tabControl1.SelectedTab == tabFreeThrow )
			{
				// free dice throw
				rollFreeThrow();
			}

			return;
		}
		#endregion dice service provider



		#region Events:
		
		/// <summary>
		/// Mirrors the attribute into the extended and opposed tabs, then recomputes the total.
		/// Those fields' handlers write the value back here, and because NumericUpDown raises
		/// ValueChanged only when the value really changes, the echo stops after one round.
		/// </summary>
		private void numSucAttr_ValueChanged(object sender, System.EventArgs e)
		{
			decimal update;
			update = numSucAttr.Value;
			numExtAttr.Value = update;
			update = numSucAttr.Value;
			numOppAttrA.Value = update;
			updateSuccessTotalPool(true);
		}

		private void numSucSkill_ValueChanged(object sender, System.EventArgs e)
		{
			int tooltipAmount = 0;
			decimal update;
			update = numSucSkill.Value;
			numExtSkill.Value = update;
			update = numSucSkill.Value;
			numOppSkillA.Value = update;
			updateSuccessTotalPool(true);

			update = tooltipAmount;
			// A skill of 0 shows betterToolTip and enables toolTipTimer, whose 10-second tick
			// hides it; any other value hides it at once.
			if(numSucSkill.Value == update)
			{
				betterToolTip.Visible = true;
				toolTipTimer.Enabled = true;
			}
			else
			{
				betterToolTip.Visible = false;
				toolTipTimer.Enabled = false;
			}
		}

		private void numSucEdge_ValueChanged(object sender, System.EventArgs e)
		{
			decimal update;
			update = numSucEdge.Value;
			numExtEdge.Value = update;
			update = numSucEdge.Value;
			numOppEdgeA.Value = update;
			updateSuccessTotalPool(true);
		}

		private void numSucMod_ValueChanged(object sender, System.EventArgs e)
		{
			decimal update;
			update = numSucMod.Value;
			numExtMod.Value = update;
			update = numSucMod.Value;
			numOppModA.Value = update;
			// The success modifier is copied to both opposed sides, whereas numOppModA copies only
			// to the extended and success tabs.
			update = numSucMod.Value;
			numOppModB.Value = update;
			updateSuccessTotalPool(true);
		}

		/// <summary>
		/// Editing the total directly runs the backward calculation, which adjusts the modifier and
		/// possibly skill and edge.
		/// </summary>
		private void numSucTotalPool_ValueChanged(object sender, System.EventArgs e)
		{
			updateSuccessTotalPool(false);
		}

		private void numSucAttr_Enter(object sender, System.EventArgs e)
		{
			// Selecting the first two characters on entry lets typing replace a one- or two-digit
			// value; the other Enter handlers do the same for their fields.
			numSucAttr.Select(0,2);
		}

		private void numSucSkill_Enter(object sender, System.EventArgs e)
		{
			numSucSkill.Select(0,2);
		}

		private void numSucMod_Enter(object sender, System.EventArgs e)
		{
			numSucMod.Select(0,2);
		}

		private void numSucEdge_Enter(object sender, System.EventArgs e)
		{
			numSucEdge.Select(0,2);
		}

		private void numSucTarget_Enter(object sender, System.EventArgs e)
		{
			numSucTarget.Select(0,2);
		}

		private void numSucTotalPool_Enter(object sender, System.EventArgs e)
		{
			numSucTotalPool.Select(0,2);
		}

		/// <summary>
		/// Ticking or unticking edge changes the edge counted in the total, so the total is rebuilt
		/// from its parts.
		/// </summary>
		private void checkSucEdge_CheckedChanged(object sender, System.EventArgs e)
		{
			this.updateSuccessTotalPool(true);
		}

		private void linkSucEdge_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			charUsesEdge(null);
		}


		/// <summary>
		/// Setting numSucAttr here fires numSucAttr_ValueChanged, which is how edits on the opposed
		/// and extended tabs also reach the total pool.
		/// </summary>
		private void numOppAttrA_ValueChanged(object sender, System.EventArgs e)
		{
			decimal update;
			update = numOppAttrA.Value;
			numExtAttr.Value = update;
			update = numOppAttrA.Value;
			numSucAttr.Value = update;
		}

		private void numOppSkillA_ValueChanged(object sender, System.EventArgs e)
		{
			int tooltipAmount = 0;
			decimal update;
			update = numOppSkillA.Value;
			numExtSkill.Value = update;
			update = numOppSkillA.Value;
			numSucSkill.Value = update;

			update = tooltipAmount;
			// Same tooltip rule as on the success tab.
			if(numOppSkillA.Value == update)
			{
				betterToolTip.Visible = true;
				toolTipTimer.Enabled = true;
			}
			else
			{
				betterToolTip.Visible = false;
				toolTipTimer.Enabled = false;
			}
		}

		private void numOppEdgeA_ValueChanged(object sender, System.EventArgs e)
		{
			decimal update;
			update = numOppEdgeA.Value;
			numExtEdge.Value = update;
			update = numOppEdgeA.Value;
			numSucEdge.Value = update;
		}

		private void numOppModA_ValueChanged(object sender, System.EventArgs e)
		{
			decimal update;
			update = numOppModA.Value;
			numExtMod.Value = update;
			update = numOppModA.Value;
			numSucMod.Value = update;
		}

		private void numOppModB_ValueChanged(object sender, System.EventArgs e)
		{

		}

		private void numOppAttrA_Enter(object sender, System.EventArgs e)
		{
			numOppAttrA.Select(0,2);
		}

		private void numOppSkillA_Enter(object sender, System.EventArgs e)
		{
			numOppSkillA.Select(0,2);
		}

		private void numOppEdgeA_Enter(object sender, System.EventArgs e)
		{
			numOppEdgeA.Select(0,2);
		}

		private void numOppAttrB_Enter(object sender, System.EventArgs e)
		{
			numOppAttrB.Select(0,2);
		}

		private void numOppSkillB_Enter(object sender, System.EventArgs e)
		{
			numOppSkillB.Select(0,2);
		}

		private void numOppEdgeB_Enter(object sender, System.EventArgs e)
		{
			numOppEdgeB.Select(0,2);
		}

		private void numOppModA_Enter(object sender, System.EventArgs e)
		{
			numOppModA.Select(0,2);
		}

		private void numOppModB_Enter(object sender, System.EventArgs e)
		{
			numOppModB.Select(0,2);
		}

		private void linkOppEdge_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			charUsesEdge(null);
		}


		private void numExtAttr_ValueChanged(object sender, System.EventArgs e)
		{
			decimal update;
			update = numExtAttr.Value;
			numOppAttrA.Value = update;
			update = numExtAttr.Value;
			numSucAttr.Value = update;
		}

		private void numExtSkill_ValueChanged(object sender, System.EventArgs e)
		{
			int tooltipAmount = 0;
			decimal update;
			update = numExtSkill.Value;
			numOppSkillA.Value = update;
			update = numExtSkill.Value;
			numSucSkill.Value = update;

			update = tooltipAmount;
			if(numExtSkill.Value == update)
			{
				betterToolTip.Visible = true;
				toolTipTimer.Enabled = true;
			}
			else
			{
				betterToolTip.Visible = false;
				toolTipTimer.Enabled = false;
			}
		}

		private void numExtEdge_ValueChanged(object sender, System.EventArgs e)
		{
			decimal update;
			update = numExtEdge.Value;
			numOppEdgeA.Value = update;
			update = numExtEdge.Value;
			numSucEdge.Value = update;
		}

		/// <summary>
		/// Copies to both opposed sides as well as to the success tab.
		/// </summary>
		private void numExtMod_ValueChanged(object sender, System.EventArgs e)
		{
			decimal update;
			update = numExtMod.Value;
			numOppModA.Value = update;
			update = numExtMod.Value;
			numOppModB.Value = update;
			update = numExtMod.Value;
			numSucMod.Value = update;
		}

		private void numExtAttr_Enter(object sender, System.EventArgs e)
		{
			numExtAttr.Select(0,2);
		}

		private void numExtSkill_Enter(object sender, System.EventArgs e)
		{
			numExtSkill.Select(0,2);
		}

		private void numExtMod_Enter(object sender, System.EventArgs e)
		{
			numExtMod.Select(0,2);
		}

		private void numExtEdge_Enter(object sender, System.EventArgs e)
		{
			numExtEdge.Select(0,2);
		}

		private void numExtTarget_Enter(object sender, System.EventArgs e)
		{
			numExtTarget.Select(0,2);
		}

		private void numExtTime_Enter(object sender, System.EventArgs e)
		{
			numExtTime.Select(0,2);
		}

		private void linkExtEdge_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			charUsesEdge(null);
		}



		/// <summary>
		/// The dialog's total plus personalModifier is written to the modifier field of the tab at
		/// SelectedIndex 0, 1 or 2, e.g. personalModifier 2 and a situational -3 give -1; on the
		/// free throw tab (index 3) the result is discarded.
		/// </summary>
		private void linkModifiers_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			ModifierList menu = null;

			menu = new ModifierList();

			// If ModifierList reports IsInvalid, no dialog is shown and nothing changes.
			if ( menu.IsInvalid )
			{
				// could not be created for some reason, return...
				return;
			}

			if ( menu.ShowDialog() == DialogResult.OK )
			{
				int newMod = menu.getTotalModifiers();

				switch ( tabControl1.SelectedIndex )
				{
						// success tab
					case 0:
						this.numSucMod.Value = newMod + personalModifier;
						break;
						// opposed tab
					case 1:
						this.numOppModA.Value = newMod + personalModifier;
						break;
						// extended tab
					case 2:
						this.numExtMod.Value = newMod + personalModifier;
						break;
				}

				// we do not change the personal modifier here,
				// only number boxes stuff changes this
			}
		}

		private void betterToolTip_Click(object sender, System.EventArgs e)
		{
			betterToolTip.Visible = false;
			toolTipTimer.Enabled = false;
		}

		/// <summary>
		/// Hides the tooltip and stops the timer until a skill of 0 enables it again.
		/// </summary>
		private void toolTipTimer_Tick(object sender, System.EventArgs e)
		{
			betterToolTip.Visible = false;
			toolTipTimer.Enabled = false;
		}

		/// <summary>
		/// While the tab control has focus the main form is asked to block text input; leaving it
		/// or deactivating this window lifts the block.
		/// </summary>
		private void tabControl1_Enter(object sender, System.EventArgs e)
		{
			Form1 motherForm = Form1.getInstance();
			motherForm.blockTextInput(true);
		}

		private void tabControl1_Leave(object sender, System.EventArgs e)
		{
			Form1 motherForm = Form1.getInstance();
			motherForm.blockTextInput(false);
		}

		/// <summary>
		/// buttonClose is also the form's CancelButton, so pressing Escape ends up here too.
		/// </summary>
		private void buttonClose_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		private void DiceTests_Deactivate(object sender, System.EventArgs e)
		{
			Form1 motherForm = Form1.getInstance();
			motherForm.blockTextInput(false);
		}

		private void DiceTests_Activated(object sender, System.EventArgs e)
		{
		}
		#endregion events

		/// <summary>
		/// Builds all controls and wires their events. Ranges: attribute and skill 0 to 20,
		/// modifiers -30 to 30 (the sign bit in the last int of the decimal makes the minimum
		/// negative), edge 0 to 8, success target 0 to 10, extended target 0 to 40, interval 1 to
		/// 60, total pool 0 to 50 and free dice from 1 to the default maximum of 100. buttonRoll is
		/// the AcceptButton, and toolTipTimer starts enabled with a 10-second interval.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DiceTests));
			this.buttonClose = new System.Windows.Forms.Button();
			this.tabControl1 = new System.Windows.Forms.TabControl();
			this.tabSuccessTest = new System.Windows.Forms.TabPage();
			this.betterToolTip = new System.Windows.Forms.Label();
			this.numSucTotalPool = new System.Windows.Forms.NumericUpDown();
			this.label4 = new System.Windows.Forms.Label();
			this.linkSucEdge = new System.Windows.Forms.LinkLabel();
			this.checkSucEdge = new System.Windows.Forms.CheckBox();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.numSucTarget = new System.Windows.Forms.NumericUpDown();
			this.numSucEdge = new System.Windows.Forms.NumericUpDown();
			this.numSucMod = new System.Windows.Forms.NumericUpDown();
			this.numSucSkill = new System.Windows.Forms.NumericUpDown();
			this.numSucAttr = new System.Windows.Forms.NumericUpDown();
			this.label5 = new System.Windows.Forms.Label();
			this.labelSucEdge = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.tabOpposedTest = new System.Windows.Forms.TabPage();
			this.linkOppEdge = new System.Windows.Forms.LinkLabel();
			this.checkOppEdge = new System.Windows.Forms.CheckBox();
			this.numOppModB = new System.Windows.Forms.NumericUpDown();
			this.numOppEdgeB = new System.Windows.Forms.NumericUpDown();
			this.numOppSkillB = new System.Windows.Forms.NumericUpDown();
			this.numOppAttrB = new System.Windows.Forms.NumericUpDown();
			this.label12 = new System.Windows.Forms.Label();
			this.label11 = new System.Windows.Forms.Label();
			this.numOppEdgeA = new System.Windows.Forms.NumericUpDown();
			this.numOppModA = new System.Windows.Forms.NumericUpDown();
			this.numOppSkillA = new System.Windows.Forms.NumericUpDown();
			this.numOppAttrA = new System.Windows.Forms.NumericUpDown();
			this.label6 = new System.Windows.Forms.Label();
			this.label8 = new System.Windows.Forms.Label();
			this.label9 = new System.Windows.Forms.Label();
			this.label10 = new System.Windows.Forms.Label();
			this.tabExtendedTest = new System.Windows.Forms.TabPage();
			this.linkExtEdge = new System.Windows.Forms.LinkLabel();
			this.checkExtEdge = new System.Windows.Forms.CheckBox();
			this.numExtTime = new System.Windows.Forms.NumericUpDown();
			this.comboExtTime = new System.Windows.Forms.ComboBox();
			this.label18 = new System.Windows.Forms.Label();
			this.checkExtRush = new System.Windows.Forms.CheckBox();
			this.numExtTarget = new System.Windows.Forms.NumericUpDown();
			this.numExtEdge = new System.Windows.Forms.NumericUpDown();
			this.numExtMod = new System.Windows.Forms.NumericUpDown();
			this.numExtSkill = new System.Windows.Forms.NumericUpDown();
			this.numExtAttr = new System.Windows.Forms.NumericUpDown();
			this.label13 = new System.Windows.Forms.Label();
			this.labelExtEdge = new System.Windows.Forms.Label();
			this.label15 = new System.Windows.Forms.Label();
			this.label16 = new System.Windows.Forms.Label();
			this.label17 = new System.Windows.Forms.Label();
			this.tabFreeThrow = new System.Windows.Forms.TabPage();
			this.checkFreeSort = new System.Windows.Forms.CheckBox();
			this.numFreeNum = new System.Windows.Forms.NumericUpDown();
			this.label19 = new System.Windows.Forms.Label();
			this.listSuc = new System.Windows.Forms.ListBox();
			this.label7 = new System.Windows.Forms.Label();
			this.buttonRoll = new System.Windows.Forms.Button();
			this.linkModifiers = new System.Windows.Forms.LinkLabel();
			this.toolTipTimer = new System.Windows.Forms.Timer(this.components);
			this.tabControl1.SuspendLayout();
			this.tabSuccessTest.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.numSucTotalPool)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numSucTarget)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numSucEdge)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numSucMod)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numSucSkill)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numSucAttr)).BeginInit();
			this.tabOpposedTest.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.numOppModB)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numOppEdgeB)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numOppSkillB)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numOppAttrB)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numOppEdgeA)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numOppModA)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numOppSkillA)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numOppAttrA)).BeginInit();
			this.tabExtendedTest.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.numExtTime)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numExtTarget)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numExtEdge)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numExtMod)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numExtSkill)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numExtAttr)).BeginInit();
			this.tabFreeThrow.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.numFreeNum)).BeginInit();
			this.SuspendLayout();
			// 
			// buttonClose
			// 
			this.buttonClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonClose.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(192)), ((System.Byte)(255)), ((System.Byte)(192)));
			this.buttonClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonClose.ForeColor = System.Drawing.Color.Black;
			this.buttonClose.Location = new System.Drawing.Point(271, 382);
			this.buttonClose.Name = "buttonClose";
			this.buttonClose.Size = new System.Drawing.Size(128, 23);
			this.buttonClose.TabIndex = 4;
			this.buttonClose.Text = "Schließen";
			this.buttonClose.UseVisualStyleBackColor = false;
			this.buttonClose.Click += new System.EventHandler(this.buttonClose_Click);
			// 
			// tabControl1
			// 
			this.tabControl1.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.tabControl1.Controls.Add(this.tabSuccessTest);
			this.tabControl1.Controls.Add(this.tabOpposedTest);
			this.tabControl1.Controls.Add(this.tabExtendedTest);
			this.tabControl1.Controls.Add(this.tabFreeThrow);
			this.tabControl1.Location = new System.Drawing.Point(12, 12);
			this.tabControl1.Name = "tabControl1";
			this.tabControl1.SelectedIndex = 0;
			this.tabControl1.Size = new System.Drawing.Size(387, 179);
			this.tabControl1.TabIndex = 0;
			this.tabControl1.Leave += new System.EventHandler(this.tabControl1_Leave);
			this.tabControl1.Enter += new System.EventHandler(this.tabControl1_Enter);
			// 
			// tabSuccessTest
			// 
			this.tabSuccessTest.BackColor = System.Drawing.Color.Black;
			this.tabSuccessTest.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("tabSuccessTest.BackgroundImage")));
			this.tabSuccessTest.Controls.Add(this.betterToolTip);
			this.tabSuccessTest.Controls.Add(this.numSucTotalPool);
			this.tabSuccessTest.Controls.Add(this.label4);
			this.tabSuccessTest.Controls.Add(this.linkSucEdge);
			this.tabSuccessTest.Controls.Add(this.checkSucEdge);
			this.tabSuccessTest.Controls.Add(this.pictureBox1);
			this.tabSuccessTest.Controls.Add(this.numSucTarget);
			this.tabSuccessTest.Controls.Add(this.numSucEdge);
			this.tabSuccessTest.Controls.Add(this.numSucMod);
			this.tabSuccessTest.Controls.Add(this.numSucSkill);
			this.tabSuccessTest.Controls.Add(this.numSucAttr);
			this.tabSuccessTest.Controls.Add(this.label5);
			this.tabSuccessTest.Controls.Add(this.labelSucEdge);
			this.tabSuccessTest.Controls.Add(this.label3);
			this.tabSuccessTest.Controls.Add(this.label2);
			this.tabSuccessTest.Controls.Add(this.label1);
			this.tabSuccessTest.Location = new System.Drawing.Point(4, 22);
			this.tabSuccessTest.Name = "tabSuccessTest";
			this.tabSuccessTest.Padding = new System.Windows.Forms.Padding(3);
			this.tabSuccessTest.Size = new System.Drawing.Size(379, 153);
			this.tabSuccessTest.TabIndex = 0;
			this.tabSuccessTest.Text = "Erfolgsprobe";
			// 
			// betterToolTip
			// 
			this.betterToolTip.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.betterToolTip.AutoSize = true;
			this.betterToolTip.BackColor = System.Drawing.Color.LightGray;
			this.betterToolTip.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.betterToolTip.ForeColor = System.Drawing.Color.DarkGreen;
			this.betterToolTip.Location = new System.Drawing.Point(99, 107);
			this.betterToolTip.Name = "betterToolTip";
			this.betterToolTip.Padding = new System.Windows.Forms.Padding(2);
			this.betterToolTip.Size = new System.Drawing.Size(280, 45);
			this.betterToolTip.TabIndex = 6;
			this.betterToolTip.Text = "Achtung:\r\nWenn die Fertigkeit 0 beträgt, wird nach Ausweichregeln\r\nein zusätzlic" +
				"her Würfel vom Pool abgezogen!";
			this.betterToolTip.Visible = false;
			this.betterToolTip.Click += new System.EventHandler(this.betterToolTip_Click);
			// 
			// numSucTotalPool
			// 
			this.numSucTotalPool.Location = new System.Drawing.Point(335, 122);
			this.numSucTotalPool.Maximum = new System.Decimal(new int[] {
																			50,
																			0,
																			0,
																			0});
			this.numSucTotalPool.Name = "numSucTotalPool";
			this.numSucTotalPool.Size = new System.Drawing.Size(38, 20);
			this.numSucTotalPool.TabIndex = 7;
			this.numSucTotalPool.Value = new System.Decimal(new int[] {
																		  1,
																		  0,
																		  0,
																		  0});
			this.numSucTotalPool.ValueChanged += new System.EventHandler(this.numSucTotalPool_ValueChanged);
			this.numSucTotalPool.Enter += new System.EventHandler(this.numSucTotalPool_Enter);
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.BackColor = System.Drawing.Color.Transparent;
			this.label4.Location = new System.Drawing.Point(197, 124);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(132, 13);
			this.label4.TabIndex = 15;
			this.label4.Text = "resultierender Gesamtpool:";
			// 
			// linkSucEdge
			// 
			this.linkSucEdge.AutoSize = true;
			this.linkSucEdge.BackColor = System.Drawing.Color.Transparent;
			this.linkSucEdge.LinkArea = new System.Windows.Forms.LinkArea(11, 5);
			this.linkSucEdge.LinkColor = System.Drawing.Color.FromArgb(((System.Byte)(128)), ((System.Byte)(128)), ((System.Byte)(255)));
			this.linkSucEdge.Location = new System.Drawing.Point(181, 86);
			this.linkSucEdge.Name = "linkSucEdge";
			this.linkSucEdge.Size = new System.Drawing.Size(92, 17);
			this.linkSucEdge.TabIndex = 5;
			this.linkSucEdge.TabStop = true;
			this.linkSucEdge.Text = "(Charakter lösen)";
			this.linkSucEdge.UseCompatibleTextRendering = true;
			this.linkSucEdge.Visible = false;
			this.linkSucEdge.VisitedLinkColor = System.Drawing.Color.FromArgb(((System.Byte)(128)), ((System.Byte)(128)), ((System.Byte)(255)));
			this.linkSucEdge.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkSucEdge_LinkClicked);
			// 
			// checkSucEdge
			// 
			this.checkSucEdge.BackColor = System.Drawing.Color.Transparent;
			this.checkSucEdge.CheckAlign = System.Drawing.ContentAlignment.TopRight;
			this.checkSucEdge.Location = new System.Drawing.Point(6, 84);
			this.checkSucEdge.Name = "checkSucEdge";
			this.checkSucEdge.Size = new System.Drawing.Size(169, 30);
			this.checkSucEdge.TabIndex = 4;
			this.checkSucEdge.Text = "Charakter {0}\r\nsetzt Edge ein ({1}/{2}):";
			this.checkSucEdge.UseVisualStyleBackColor = false;
			this.checkSucEdge.Visible = false;
			this.checkSucEdge.CheckedChanged += new System.EventHandler(this.checkSucEdge_CheckedChanged);
			// 
			// pictureBox1
			// 
			this.pictureBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.pictureBox1.BackColor = System.Drawing.Color.Transparent;
			this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
			this.pictureBox1.Location = new System.Drawing.Point(291, 14);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(64, 64);
			this.pictureBox1.TabIndex = 12;
			this.pictureBox1.TabStop = false;
			// 
			// numSucTarget
			// 
			this.numSucTarget.Location = new System.Drawing.Point(137, 122);
			this.numSucTarget.Maximum = new System.Decimal(new int[] {
																		 10,
																		 0,
																		 0,
																		 0});
			this.numSucTarget.Name = "numSucTarget";
			this.numSucTarget.Size = new System.Drawing.Size(38, 20);
			this.numSucTarget.TabIndex = 6;
			this.numSucTarget.Enter += new System.EventHandler(this.numSucTarget_Enter);
			// 
			// numSucEdge
			// 
			this.numSucEdge.Location = new System.Drawing.Point(137, 84);
			this.numSucEdge.Maximum = new System.Decimal(new int[] {
																	   8,
																	   0,
																	   0,
																	   0});
			this.numSucEdge.Name = "numSucEdge";
			this.numSucEdge.Size = new System.Drawing.Size(38, 20);
			this.numSucEdge.TabIndex = 3;
			this.numSucEdge.ValueChanged += new System.EventHandler(this.numSucEdge_ValueChanged);
			this.numSucEdge.Enter += new System.EventHandler(this.numSucEdge_Enter);
			// 
			// numSucMod
			// 
			this.numSucMod.Location = new System.Drawing.Point(137, 58);
			this.numSucMod.Maximum = new System.Decimal(new int[] {
																	  30,
																	  0,
																	  0,
																	  0});
			this.numSucMod.Minimum = new System.Decimal(new int[] {
																	  30,
																	  0,
																	  0,
																	  -2147483648});
			this.numSucMod.Name = "numSucMod";
			this.numSucMod.Size = new System.Drawing.Size(38, 20);
			this.numSucMod.TabIndex = 2;
			this.numSucMod.ValueChanged += new System.EventHandler(this.numSucMod_ValueChanged);
			this.numSucMod.Enter += new System.EventHandler(this.numSucMod_Enter);
			// 
			// numSucSkill
			// 
			this.numSucSkill.Location = new System.Drawing.Point(137, 6);
			this.numSucSkill.Maximum = new System.Decimal(new int[] {
																		20,
																		0,
																		0,
																		0});
			this.numSucSkill.Name = "numSucSkill";
			this.numSucSkill.Size = new System.Drawing.Size(38, 20);
			this.numSucSkill.TabIndex = 0;
			this.numSucSkill.Value = new System.Decimal(new int[] {
																	  1,
																	  0,
																	  0,
																	  0});
			this.numSucSkill.ValueChanged += new System.EventHandler(this.numSucSkill_ValueChanged);
			this.numSucSkill.Enter += new System.EventHandler(this.numSucSkill_Enter);
			// 
			// numSucAttr
			// 
			this.numSucAttr.Location = new System.Drawing.Point(137, 32);
			this.numSucAttr.Maximum = new System.Decimal(new int[] {
																	   20,
																	   0,
																	   0,
																	   0});
			this.numSucAttr.Name = "numSucAttr";
			this.numSucAttr.Size = new System.Drawing.Size(38, 20);
			this.numSucAttr.TabIndex = 1;
			this.numSucAttr.ValueChanged += new System.EventHandler(this.numSucAttr_ValueChanged);
			this.numSucAttr.Enter += new System.EventHandler(this.numSucAttr_Enter);
			// 
			// label5
			// 
			this.label5.AutoSize = true;
			this.label5.BackColor = System.Drawing.Color.Transparent;
			this.label5.Location = new System.Drawing.Point(6, 124);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(67, 13);
			this.label5.TabIndex = 4;
			this.label5.Text = "Mindestwurf:";
			// 
			// labelSucEdge
			// 
			this.labelSucEdge.AutoSize = true;
			this.labelSucEdge.BackColor = System.Drawing.Color.Transparent;
			this.labelSucEdge.Location = new System.Drawing.Point(6, 86);
			this.labelSucEdge.Name = "labelSucEdge";
			this.labelSucEdge.Size = new System.Drawing.Size(97, 13);
			this.labelSucEdge.TabIndex = 2;
			this.labelSucEdge.Text = "eingesetztes Edge:";
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.BackColor = System.Drawing.Color.Transparent;
			this.label3.Location = new System.Drawing.Point(6, 60);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(74, 13);
			this.label3.TabIndex = 2;
			this.label3.Text = "Modifikatoren:";
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.BackColor = System.Drawing.Color.Transparent;
			this.label2.Location = new System.Drawing.Point(6, 8);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(53, 13);
			this.label2.TabIndex = 1;
			this.label2.Text = "Fertigkeit:";
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.BackColor = System.Drawing.Color.Transparent;
			this.label1.Location = new System.Drawing.Point(6, 34);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(43, 13);
			this.label1.TabIndex = 0;
			this.label1.Text = "Attribut:";
			// 
			// tabOpposedTest
			// 
			this.tabOpposedTest.BackColor = System.Drawing.Color.Black;
			this.tabOpposedTest.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("tabOpposedTest.BackgroundImage")));
			this.tabOpposedTest.Controls.Add(this.linkOppEdge);
			this.tabOpposedTest.Controls.Add(this.checkOppEdge);
			this.tabOpposedTest.Controls.Add(this.numOppModB);
			this.tabOpposedTest.Controls.Add(this.numOppEdgeB);
			this.tabOpposedTest.Controls.Add(this.numOppSkillB);
			this.tabOpposedTest.Controls.Add(this.numOppAttrB);
			this.tabOpposedTest.Controls.Add(this.label12);
			this.tabOpposedTest.Controls.Add(this.label11);
			this.tabOpposedTest.Controls.Add(this.numOppEdgeA);
			this.tabOpposedTest.Controls.Add(this.numOppModA);
			this.tabOpposedTest.Controls.Add(this.numOppSkillA);
			this.tabOpposedTest.Controls.Add(this.numOppAttrA);
			this.tabOpposedTest.Controls.Add(this.label6);
			this.tabOpposedTest.Controls.Add(this.label8);
			this.tabOpposedTest.Controls.Add(this.label9);
			this.tabOpposedTest.Controls.Add(this.label10);
			this.tabOpposedTest.Location = new System.Drawing.Point(4, 22);
			this.tabOpposedTest.Name = "tabOpposedTest";
			this.tabOpposedTest.Padding = new System.Windows.Forms.Padding(3);
			this.tabOpposedTest.Size = new System.Drawing.Size(379, 153);
			this.tabOpposedTest.TabIndex = 1;
			this.tabOpposedTest.Text = "Vergleichende Probe";
			// 
			// linkOppEdge
			// 
			this.linkOppEdge.AutoSize = true;
			this.linkOppEdge.BackColor = System.Drawing.Color.Transparent;
			this.linkOppEdge.LinkArea = new System.Windows.Forms.LinkArea(11, 5);
			this.linkOppEdge.LinkColor = System.Drawing.Color.FromArgb(((System.Byte)(128)), ((System.Byte)(128)), ((System.Byte)(255)));
			this.linkOppEdge.Location = new System.Drawing.Point(148, 95);
			this.linkOppEdge.Name = "linkOppEdge";
			this.linkOppEdge.Size = new System.Drawing.Size(92, 17);
			this.linkOppEdge.TabIndex = 25;
			this.linkOppEdge.TabStop = true;
			this.linkOppEdge.Text = "(Charakter lösen)";
			this.linkOppEdge.UseCompatibleTextRendering = true;
			this.linkOppEdge.Visible = false;
			this.linkOppEdge.VisitedLinkColor = System.Drawing.Color.FromArgb(((System.Byte)(128)), ((System.Byte)(128)), ((System.Byte)(255)));
			this.linkOppEdge.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkOppEdge_LinkClicked);
			// 
			// checkOppEdge
			// 
			this.checkOppEdge.BackColor = System.Drawing.Color.Transparent;
			this.checkOppEdge.CheckAlign = System.Drawing.ContentAlignment.TopRight;
			this.checkOppEdge.Location = new System.Drawing.Point(5, 74);
			this.checkOppEdge.Name = "checkOppEdge";
			this.checkOppEdge.Size = new System.Drawing.Size(181, 30);
			this.checkOppEdge.TabIndex = 24;
			this.checkOppEdge.Text = "Charakter {0}\r\nsetzt Edge ein ({1}/{2}):";
			this.checkOppEdge.UseVisualStyleBackColor = false;
			this.checkOppEdge.Visible = false;
			// 
			// numOppModB
			// 
			this.numOppModB.Location = new System.Drawing.Point(266, 115);
			this.numOppModB.Maximum = new System.Decimal(new int[] {
																	   30,
																	   0,
																	   0,
																	   0});
			this.numOppModB.Minimum = new System.Decimal(new int[] {
																	   30,
																	   0,
																	   0,
																	   -2147483648});
			this.numOppModB.Name = "numOppModB";
			this.numOppModB.Size = new System.Drawing.Size(38, 20);
			this.numOppModB.TabIndex = 7;
			this.numOppModB.ValueChanged += new System.EventHandler(this.numOppModB_ValueChanged);
			this.numOppModB.Enter += new System.EventHandler(this.numOppModB_Enter);
			// 
			// numOppEdgeB
			// 
			this.numOppEdgeB.Location = new System.Drawing.Point(266, 74);
			this.numOppEdgeB.Maximum = new System.Decimal(new int[] {
																		8,
																		0,
																		0,
																		0});
			this.numOppEdgeB.Name = "numOppEdgeB";
			this.numOppEdgeB.Size = new System.Drawing.Size(38, 20);
			this.numOppEdgeB.TabIndex = 6;
			this.numOppEdgeB.Enter += new System.EventHandler(this.numOppEdgeB_Enter);
			// 
			// numOppSkillB
			// 
			this.numOppSkillB.Location = new System.Drawing.Point(266, 22);
			this.numOppSkillB.Maximum = new System.Decimal(new int[] {
																		 20,
																		 0,
																		 0,
																		 0});
			this.numOppSkillB.Name = "numOppSkillB";
			this.numOppSkillB.Size = new System.Drawing.Size(38, 20);
			this.numOppSkillB.TabIndex = 4;
			this.numOppSkillB.Value = new System.Decimal(new int[] {
																	   1,
																	   0,
																	   0,
																	   0});
			this.numOppSkillB.Enter += new System.EventHandler(this.numOppSkillB_Enter);
			// 
			// numOppAttrB
			// 
			this.numOppAttrB.Location = new System.Drawing.Point(266, 48);
			this.numOppAttrB.Maximum = new System.Decimal(new int[] {
																		20,
																		0,
																		0,
																		0});
			this.numOppAttrB.Name = "numOppAttrB";
			this.numOppAttrB.Size = new System.Drawing.Size(38, 20);
			this.numOppAttrB.TabIndex = 5;
			this.numOppAttrB.Enter += new System.EventHandler(this.numOppAttrB_Enter);
			// 
			// label12
			// 
			this.label12.AutoSize = true;
			this.label12.BackColor = System.Drawing.Color.Transparent;
			this.label12.Location = new System.Drawing.Point(241, 3);
			this.label12.Name = "label12";
			this.label12.Size = new System.Drawing.Size(63, 13);
			this.label12.TabIndex = 23;
			this.label12.Text = "Charakter B";
			// 
			// label11
			// 
			this.label11.AutoSize = true;
			this.label11.BackColor = System.Drawing.Color.Transparent;
			this.label11.Location = new System.Drawing.Point(123, 3);
			this.label11.Name = "label11";
			this.label11.Size = new System.Drawing.Size(63, 13);
			this.label11.TabIndex = 22;
			this.label11.Text = "Charakter A";
			// 
			// numOppEdgeA
			// 
			this.numOppEdgeA.Location = new System.Drawing.Point(148, 74);
			this.numOppEdgeA.Maximum = new System.Decimal(new int[] {
																		8,
																		0,
																		0,
																		0});
			this.numOppEdgeA.Name = "numOppEdgeA";
			this.numOppEdgeA.Size = new System.Drawing.Size(38, 20);
			this.numOppEdgeA.TabIndex = 2;
			this.numOppEdgeA.ValueChanged += new System.EventHandler(this.numOppEdgeA_ValueChanged);
			this.numOppEdgeA.Enter += new System.EventHandler(this.numOppEdgeA_Enter);
			// 
			// numOppModA
			// 
			this.numOppModA.Location = new System.Drawing.Point(148, 115);
			this.numOppModA.Maximum = new System.Decimal(new int[] {
																	   30,
																	   0,
																	   0,
																	   0});
			this.numOppModA.Minimum = new System.Decimal(new int[] {
																	   30,
																	   0,
																	   0,
																	   -2147483648});
			this.numOppModA.Name = "numOppModA";
			this.numOppModA.Size = new System.Drawing.Size(38, 20);
			this.numOppModA.TabIndex = 3;
			this.numOppModA.ValueChanged += new System.EventHandler(this.numOppModA_ValueChanged);
			this.numOppModA.Enter += new System.EventHandler(this.numOppModA_Enter);
			// 
			// numOppSkillA
			// 
			this.numOppSkillA.Location = new System.Drawing.Point(148, 22);
			this.numOppSkillA.Maximum = new System.Decimal(new int[] {
																		 20,
																		 0,
																		 0,
																		 0});
			this.numOppSkillA.Name = "numOppSkillA";
			this.numOppSkillA.Size = new System.Drawing.Size(38, 20);
			this.numOppSkillA.TabIndex = 0;
			this.numOppSkillA.Value = new System.Decimal(new int[] {
																	   1,
																	   0,
																	   0,
																	   0});
			this.numOppSkillA.ValueChanged += new System.EventHandler(this.numOppSkillA_ValueChanged);
			this.numOppSkillA.Enter += new System.EventHandler(this.numOppSkillA_Enter);
			// 
			// numOppAttrA
			// 
			this.numOppAttrA.Location = new System.Drawing.Point(148, 48);
			this.numOppAttrA.Maximum = new System.Decimal(new int[] {
																		20,
																		0,
																		0,
																		0});
			this.numOppAttrA.Name = "numOppAttrA";
			this.numOppAttrA.Size = new System.Drawing.Size(38, 20);
			this.numOppAttrA.TabIndex = 1;
			this.numOppAttrA.ValueChanged += new System.EventHandler(this.numOppAttrA_ValueChanged);
			this.numOppAttrA.Enter += new System.EventHandler(this.numOppAttrA_Enter);
			// 
			// label6
			// 
			this.label6.AutoSize = true;
			this.label6.BackColor = System.Drawing.Color.Transparent;
			this.label6.Location = new System.Drawing.Point(6, 76);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(97, 13);
			this.label6.TabIndex = 21;
			this.label6.Text = "eingesetztes Edge:";
			// 
			// label8
			// 
			this.label8.AutoSize = true;
			this.label8.BackColor = System.Drawing.Color.Transparent;
			this.label8.Location = new System.Drawing.Point(6, 117);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(74, 13);
			this.label8.TabIndex = 19;
			this.label8.Text = "Modifikatoren:";
			// 
			// label9
			// 
			this.label9.AutoSize = true;
			this.label9.BackColor = System.Drawing.Color.Transparent;
			this.label9.Location = new System.Drawing.Point(6, 24);
			this.label9.Name = "label9";
			this.label9.Size = new System.Drawing.Size(53, 13);
			this.label9.TabIndex = 16;
			this.label9.Text = "Fertigkeit:";
			// 
			// label10
			// 
			this.label10.AutoSize = true;
			this.label10.BackColor = System.Drawing.Color.Transparent;
			this.label10.Location = new System.Drawing.Point(6, 50);
			this.label10.Name = "label10";
			this.label10.Size = new System.Drawing.Size(43, 13);
			this.label10.TabIndex = 15;
			this.label10.Text = "Attribut:";
			// 
			// tabExtendedTest
			// 
			this.tabExtendedTest.BackColor = System.Drawing.Color.Black;
			this.tabExtendedTest.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("tabExtendedTest.BackgroundImage")));
			this.tabExtendedTest.Controls.Add(this.linkExtEdge);
			this.tabExtendedTest.Controls.Add(this.checkExtEdge);
			this.tabExtendedTest.Controls.Add(this.numExtTime);
			this.tabExtendedTest.Controls.Add(this.comboExtTime);
			this.tabExtendedTest.Controls.Add(this.label18);
			this.tabExtendedTest.Controls.Add(this.checkExtRush);
			this.tabExtendedTest.Controls.Add(this.numExtTarget);
			this.tabExtendedTest.Controls.Add(this.numExtEdge);
			this.tabExtendedTest.Controls.Add(this.numExtMod);
			this.tabExtendedTest.Controls.Add(this.numExtSkill);
			this.tabExtendedTest.Controls.Add(this.numExtAttr);
			this.tabExtendedTest.Controls.Add(this.label13);
			this.tabExtendedTest.Controls.Add(this.labelExtEdge);
			this.tabExtendedTest.Controls.Add(this.label15);
			this.tabExtendedTest.Controls.Add(this.label16);
			this.tabExtendedTest.Controls.Add(this.label17);
			this.tabExtendedTest.Location = new System.Drawing.Point(4, 22);
			this.tabExtendedTest.Name = "tabExtendedTest";
			this.tabExtendedTest.Padding = new System.Windows.Forms.Padding(3);
			this.tabExtendedTest.Size = new System.Drawing.Size(379, 153);
			this.tabExtendedTest.TabIndex = 2;
			this.tabExtendedTest.Text = "Ausgedehnte Probe";
			// 
			// linkExtEdge
			// 
			this.linkExtEdge.AutoSize = true;
			this.linkExtEdge.BackColor = System.Drawing.Color.Transparent;
			this.linkExtEdge.LinkArea = new System.Windows.Forms.LinkArea(11, 5);
			this.linkExtEdge.LinkColor = System.Drawing.Color.FromArgb(((System.Byte)(128)), ((System.Byte)(128)), ((System.Byte)(255)));
			this.linkExtEdge.Location = new System.Drawing.Point(181, 86);
			this.linkExtEdge.Name = "linkExtEdge";
			this.linkExtEdge.Size = new System.Drawing.Size(92, 17);
			this.linkExtEdge.TabIndex = 27;
			this.linkExtEdge.TabStop = true;
			this.linkExtEdge.Text = "(Charakter lösen)";
			this.linkExtEdge.UseCompatibleTextRendering = true;
			this.linkExtEdge.Visible = false;
			this.linkExtEdge.VisitedLinkColor = System.Drawing.Color.FromArgb(((System.Byte)(128)), ((System.Byte)(128)), ((System.Byte)(255)));
			this.linkExtEdge.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkExtEdge_LinkClicked);
			// 
			// checkExtEdge
			// 
			this.checkExtEdge.BackColor = System.Drawing.Color.Transparent;
			this.checkExtEdge.CheckAlign = System.Drawing.ContentAlignment.TopRight;
			this.checkExtEdge.Location = new System.Drawing.Point(6, 84);
			this.checkExtEdge.Name = "checkExtEdge";
			this.checkExtEdge.Size = new System.Drawing.Size(169, 30);
			this.checkExtEdge.TabIndex = 26;
			this.checkExtEdge.Text = "Charakter {0}\r\nsetzt Edge ein ({1}/{2}):";
			this.checkExtEdge.UseVisualStyleBackColor = false;
			this.checkExtEdge.Visible = false;
			// 
			// numExtTime
			// 
			this.numExtTime.Location = new System.Drawing.Point(230, 32);
			this.numExtTime.Maximum = new System.Decimal(new int[] {
																	   60,
																	   0,
																	   0,
																	   0});
			this.numExtTime.Minimum = new System.Decimal(new int[] {
																	   1,
																	   0,
																	   0,
																	   0});
			this.numExtTime.Name = "numExtTime";
			this.numExtTime.Size = new System.Drawing.Size(38, 20);
			this.numExtTime.TabIndex = 5;
			this.numExtTime.Value = new System.Decimal(new int[] {
																	 1,
																	 0,
																	 0,
																	 0});
			this.numExtTime.Enter += new System.EventHandler(this.numExtTime_Enter);
			// 
			// comboExtTime
			// 
			this.comboExtTime.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.comboExtTime.FormattingEnabled = true;
			this.comboExtTime.Items.AddRange(new object[] {
															   "Kampfrunde",
															   "Minute",
															   "Stunde",
															   "Tag",
															   "Woche",
															   "Monat"});
			this.comboExtTime.Location = new System.Drawing.Point(274, 32);
			this.comboExtTime.Name = "comboExtTime";
			this.comboExtTime.Size = new System.Drawing.Size(99, 21);
			this.comboExtTime.TabIndex = 6;
			// 
			// label18
			// 
			this.label18.AutoSize = true;
			this.label18.BackColor = System.Drawing.Color.Transparent;
			this.label18.Location = new System.Drawing.Point(227, 8);
			this.label18.Name = "label18";
			this.label18.Size = new System.Drawing.Size(47, 13);
			this.label18.TabIndex = 25;
			this.label18.Text = "Intervall:";
			// 
			// checkExtRush
			// 
			this.checkExtRush.AutoSize = true;
			this.checkExtRush.BackColor = System.Drawing.Color.Transparent;
			this.checkExtRush.Location = new System.Drawing.Point(230, 59);
			this.checkExtRush.Name = "checkExtRush";
			this.checkExtRush.Size = new System.Drawing.Size(104, 17);
			this.checkExtRush.TabIndex = 7;
			this.checkExtRush.Text = "unter Zeitdruck?";
			this.checkExtRush.UseVisualStyleBackColor = false;
			// 
			// numExtTarget
			// 
			this.numExtTarget.Location = new System.Drawing.Point(137, 122);
			this.numExtTarget.Maximum = new System.Decimal(new int[] {
																		 40,
																		 0,
																		 0,
																		 0});
			this.numExtTarget.Name = "numExtTarget";
			this.numExtTarget.Size = new System.Drawing.Size(38, 20);
			this.numExtTarget.TabIndex = 4;
			this.numExtTarget.Enter += new System.EventHandler(this.numExtTarget_Enter);
			// 
			// numExtEdge
			// 
			this.numExtEdge.Location = new System.Drawing.Point(137, 84);
			this.numExtEdge.Maximum = new System.Decimal(new int[] {
																	   8,
																	   0,
																	   0,
																	   0});
			this.numExtEdge.Name = "numExtEdge";
			this.numExtEdge.Size = new System.Drawing.Size(38, 20);
			this.numExtEdge.TabIndex = 3;
			this.numExtEdge.ValueChanged += new System.EventHandler(this.numExtEdge_ValueChanged);
			this.numExtEdge.Enter += new System.EventHandler(this.numExtEdge_Enter);
			// 
			// numExtMod
			// 
			this.numExtMod.Location = new System.Drawing.Point(137, 58);
			this.numExtMod.Maximum = new System.Decimal(new int[] {
																	  30,
																	  0,
																	  0,
																	  0});
			this.numExtMod.Minimum = new System.Decimal(new int[] {
																	  30,
																	  0,
																	  0,
																	  -2147483648});
			this.numExtMod.Name = "numExtMod";
			this.numExtMod.Size = new System.Drawing.Size(38, 20);
			this.numExtMod.TabIndex = 2;
			this.numExtMod.ValueChanged += new System.EventHandler(this.numExtMod_ValueChanged);
			this.numExtMod.Enter += new System.EventHandler(this.numExtMod_Enter);
			// 
			// numExtSkill
			// 
			this.numExtSkill.Location = new System.Drawing.Point(137, 6);
			this.numExtSkill.Maximum = new System.Decimal(new int[] {
																		20,
																		0,
																		0,
																		0});
			this.numExtSkill.Name = "numExtSkill";
			this.numExtSkill.Size = new System.Drawing.Size(38, 20);
			this.numExtSkill.TabIndex = 0;
			this.numExtSkill.Value = new System.Decimal(new int[] {
																	  1,
																	  0,
																	  0,
																	  0});
			this.numExtSkill.ValueChanged += new System.EventHandler(this.numExtSkill_ValueChanged);
			this.numExtSkill.Enter += new System.EventHandler(this.numExtSkill_Enter);
			// 
			// numExtAttr
			// 
			this.numExtAttr.Location = new System.Drawing.Point(137, 32);
			this.numExtAttr.Maximum = new System.Decimal(new int[] {
																	   20,
																	   0,
																	   0,
																	   0});
			this.numExtAttr.Name = "numExtAttr";
			this.numExtAttr.Size = new System.Drawing.Size(38, 20);
			this.numExtAttr.TabIndex = 1;
			this.numExtAttr.ValueChanged += new System.EventHandler(this.numExtAttr_ValueChanged);
			this.numExtAttr.Enter += new System.EventHandler(this.numExtAttr_Enter);
			// 
			// label13
			// 
			this.label13.AutoSize = true;
			this.label13.BackColor = System.Drawing.Color.Transparent;
			this.label13.Location = new System.Drawing.Point(6, 124);
			this.label13.Name = "label13";
			this.label13.Size = new System.Drawing.Size(67, 13);
			this.label13.TabIndex = 23;
			this.label13.Text = "Mindestwurf:";
			// 
			// labelExtEdge
			// 
			this.labelExtEdge.AutoSize = true;
			this.labelExtEdge.BackColor = System.Drawing.Color.Transparent;
			this.labelExtEdge.Location = new System.Drawing.Point(6, 86);
			this.labelExtEdge.Name = "labelExtEdge";
			this.labelExtEdge.Size = new System.Drawing.Size(97, 13);
			this.labelExtEdge.TabIndex = 21;
			this.labelExtEdge.Text = "eingesetztes Edge:";
			// 
			// label15
			// 
			this.label15.AutoSize = true;
			this.label15.BackColor = System.Drawing.Color.Transparent;
			this.label15.Location = new System.Drawing.Point(6, 60);
			this.label15.Name = "label15";
			this.label15.Size = new System.Drawing.Size(74, 13);
			this.label15.TabIndex = 18;
			this.label15.Text = "Modifikatoren:";
			// 
			// label16
			// 
			this.label16.AutoSize = true;
			this.label16.BackColor = System.Drawing.Color.Transparent;
			this.label16.Location = new System.Drawing.Point(6, 8);
			this.label16.Name = "label16";
			this.label16.Size = new System.Drawing.Size(53, 13);
			this.label16.TabIndex = 16;
			this.label16.Text = "Fertigkeit:";
			// 
			// label17
			// 
			this.label17.AutoSize = true;
			this.label17.BackColor = System.Drawing.Color.Transparent;
			this.label17.Location = new System.Drawing.Point(6, 34);
			this.label17.Name = "label17";
			this.label17.Size = new System.Drawing.Size(43, 13);
			this.label17.TabIndex = 15;
			this.label17.Text = "Attribut:";
			// 
			// tabFreeThrow
			// 
			this.tabFreeThrow.BackColor = System.Drawing.Color.Black;
			this.tabFreeThrow.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("tabFreeThrow.BackgroundImage")));
			this.tabFreeThrow.Controls.Add(this.checkFreeSort);
			this.tabFreeThrow.Controls.Add(this.numFreeNum);
			this.tabFreeThrow.Controls.Add(this.label19);
			this.tabFreeThrow.Location = new System.Drawing.Point(4, 22);
			this.tabFreeThrow.Name = "tabFreeThrow";
			this.tabFreeThrow.Padding = new System.Windows.Forms.Padding(3);
			this.tabFreeThrow.Size = new System.Drawing.Size(379, 153);
			this.tabFreeThrow.TabIndex = 3;
			this.tabFreeThrow.Text = "freier Würfelwurf";
			// 
			// checkFreeSort
			// 
			this.checkFreeSort.AutoSize = true;
			this.checkFreeSort.BackColor = System.Drawing.Color.Transparent;
			this.checkFreeSort.Location = new System.Drawing.Point(94, 92);
			this.checkFreeSort.Name = "checkFreeSort";
			this.checkFreeSort.Size = new System.Drawing.Size(121, 17);
			this.checkFreeSort.TabIndex = 4;
			this.checkFreeSort.Text = "Ergebnisse sortieren";
			this.checkFreeSort.UseVisualStyleBackColor = false;
			// 
			// numFreeNum
			// 
			this.numFreeNum.Location = new System.Drawing.Point(250, 44);
			this.numFreeNum.Minimum = new System.Decimal(new int[] {
																	   1,
																	   0,
																	   0,
																	   0});
			this.numFreeNum.Name = "numFreeNum";
			this.numFreeNum.Size = new System.Drawing.Size(38, 20);
			this.numFreeNum.TabIndex = 2;
			this.numFreeNum.Value = new System.Decimal(new int[] {
																	 1,
																	 0,
																	 0,
																	 0});
			// 
			// label19
			// 
			this.label19.AutoSize = true;
			this.label19.BackColor = System.Drawing.Color.Transparent;
			this.label19.Location = new System.Drawing.Point(91, 46);
			this.label19.Name = "label19";
			this.label19.Size = new System.Drawing.Size(94, 13);
			this.label19.TabIndex = 3;
			this.label19.Text = "Anzahl der Würfel:";
			// 
			// listSuc
			// 
			this.listSuc.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.listSuc.BackColor = System.Drawing.Color.Black;
			this.listSuc.ForeColor = System.Drawing.Color.Lime;
			this.listSuc.FormattingEnabled = true;
			this.listSuc.Location = new System.Drawing.Point(12, 228);
			this.listSuc.Name = "listSuc";
			this.listSuc.Size = new System.Drawing.Size(387, 147);
			this.listSuc.TabIndex = 2;
			// 
			// label7
			// 
			this.label7.AutoSize = true;
			this.label7.BackColor = System.Drawing.Color.Transparent;
			this.label7.Location = new System.Drawing.Point(12, 212);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(51, 13);
			this.label7.TabIndex = 5;
			this.label7.Text = "Ergebnis:";
			// 
			// buttonRoll
			// 
			this.buttonRoll.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.buttonRoll.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(192)), ((System.Byte)(255)), ((System.Byte)(192)));
			this.buttonRoll.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.buttonRoll.ForeColor = System.Drawing.Color.Black;
			this.buttonRoll.Location = new System.Drawing.Point(12, 382);
			this.buttonRoll.Name = "buttonRoll";
			this.buttonRoll.Size = new System.Drawing.Size(253, 23);
			this.buttonRoll.TabIndex = 3;
			this.buttonRoll.Text = "Würfeln!";
			this.buttonRoll.UseVisualStyleBackColor = false;
			this.buttonRoll.Click += new System.EventHandler(this.buttonRoll_Click);
			// 
			// linkModifiers
			// 
			this.linkModifiers.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.linkModifiers.AutoSize = true;
			this.linkModifiers.BackColor = System.Drawing.Color.Transparent;
			this.linkModifiers.LinkArea = new System.Windows.Forms.LinkArea(19, 13);
			this.linkModifiers.LinkColor = System.Drawing.Color.FromArgb(((System.Byte)(128)), ((System.Byte)(128)), ((System.Byte)(255)));
			this.linkModifiers.Location = new System.Drawing.Point(186, 194);
			this.linkModifiers.Name = "linkModifiers";
			this.linkModifiers.Size = new System.Drawing.Size(213, 17);
			this.linkModifiers.TabIndex = 1;
			this.linkModifiers.TabStop = true;
			this.linkModifiers.Text = "situationsbedingte Modifikatoren setzen...";
			this.linkModifiers.UseCompatibleTextRendering = true;
			this.linkModifiers.VisitedLinkColor = System.Drawing.Color.FromArgb(((System.Byte)(128)), ((System.Byte)(128)), ((System.Byte)(255)));
			this.linkModifiers.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkModifiers_LinkClicked);
			// 
			// toolTipTimer
			// 
			this.toolTipTimer.Enabled = true;
			this.toolTipTimer.Interval = 10000;
			this.toolTipTimer.Tick += new System.EventHandler(this.toolTipTimer_Tick);
			// 
			// DiceTests
			// 
			this.AcceptButton = this.buttonRoll;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.Black;
			this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
			this.CancelButton = this.buttonClose;
			this.ClientSize = new System.Drawing.Size(411, 417);
			this.Controls.Add(this.linkModifiers);
			this.Controls.Add(this.listSuc);
			this.Controls.Add(this.buttonRoll);
			this.Controls.Add(this.tabControl1);
			this.Controls.Add(this.buttonClose);
			this.Controls.Add(this.label7);
			this.ForeColor = System.Drawing.Color.Lime;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(326, 411);
			this.Name = "DiceTests";
			this.Text = "Würfelproben";
			this.Deactivate += new System.EventHandler(this.DiceTests_Deactivate);
			this.Activated += new System.EventHandler(this.DiceTests_Activated);
			this.tabControl1.ResumeLayout(false);
			this.tabSuccessTest.ResumeLayout(false);
			this.tabSuccessTest.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.numSucTotalPool)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numSucTarget)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numSucEdge)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numSucMod)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numSucSkill)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numSucAttr)).EndInit();
			this.tabOpposedTest.ResumeLayout(false);
			this.tabOpposedTest.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.numOppModB)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numOppEdgeB)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numOppSkillB)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numOppAttrB)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numOppEdgeA)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numOppModA)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numOppSkillA)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numOppAttrA)).EndInit();
			this.tabExtendedTest.ResumeLayout(false);
			this.tabExtendedTest.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.numExtTime)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numExtTarget)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numExtEdge)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numExtMod)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numExtSkill)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numExtAttr)).EndInit();
			this.tabFreeThrow.ResumeLayout(false);
			this.tabFreeThrow.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.numFreeNum)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
	}
}
