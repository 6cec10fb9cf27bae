/*
 * Models Matrix devices. MatrixNode holds four uint ratings, signed modifiers on top of them,
 * persona and processor limits, and a list of programs; the active programs cost Response through
 * a load penalty. Changes to ratings, modifiers or programs are reported through OnStatsChanged,
 * and changes to the list through OnProgramsChanged. restartNode unloads everything and returns a
 * restart time, either rolled or entered by a player. Commlink keeps System no higher than
 * Response, ties the processor limit to System, rolls its ratings from a rank, and reports its
 * mode, visibility, on/off state and name through OnConfigChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Squad_Manager.Equipment
{
    /// <summary>
    /// Subclasses supply generateValues(int); the program list and the event plumbing live here.
    /// The constructor starts every rating at 1 except Signal, which starts at 0, and sets both
    /// limits to 1.
    /// </summary>
    public abstract class MatrixNode
    {
        public abstract void generateValues(int generalRank);

        /// <summary>
        /// Uses a single die roll as the rank, so the range of ranks follows whatever rollSingleDie
        /// returns.
        /// </summary>
        public void generateValues()
        {
            generateValues(DicePoolServiceProvider.DicePool.rollSingleDie());
        }

        /// <summary>
        /// Counts only the programs whose IsActive is true; this count drives
        /// ModifierDueToLoadedPrograms.
        /// </summary>
        public int getNbOfLoadedPrograms()
        {
            int sum = 0;
            foreach(MatrixProgram p in programs)
            {
                if (p.IsActive)
                    sum++;
            }
            return sum;
        }

        public int getNbOfPrograms()
        {
            return programs.Count;
        }

        /// <summary>
        /// Subscribes to the program's OnChange so that later changes refresh both events.
        /// OnStatsChanged fires at once only if the program is already active, because only active
        /// programs count toward the load penalty. Returns the new program's index, which is the
        /// list count minus one.
        /// </summary>
        public int addProgram(MatrixProgram program)
        {
            programs.Add(program);
            program.OnChange += new MatrixProgramChanged(program_OnChange);
            if(program.IsActive && OnStatsChanged != null)
                OnStatsChanged(this, response, signal, firewall, system);
            InvokeOnProgramsChanged();
            return programs.Count - 1;
        }

        /// <summary>
        /// Any change a program reports raises both events, whether or not it touched IsActive.
        /// </summary>
        void program_OnChange(MatrixProgram sender)
        {
            if (OnStatsChanged != null)
                OnStatsChanged(this, response, signal, firewall, system);
            InvokeOnProgramsChanged();
        }

        /// <summary>
        /// Raises OnProgramsChanged only when the program was actually in the list.
        /// </summary>
        public void removeProgram(MatrixProgram deleted)
        {
            if (programs.Remove(deleted))
                InvokeOnProgramsChanged();
        }

        /// <summary>
        /// An out-of-range index returns null and raises nothing.
        /// </summary>
        public MatrixProgram removeProgram(int index)
        {
            MatrixProgram p = null;
            if (index >= 0 && index < programs.Count)
            {
                p = programs[index];
                programs.RemoveAt(index);
                InvokeOnProgramsChanged();
            }
            return p;
        }

        public MatrixProgram findProgram(int index)
        {
            MatrixProgram p = null;
            if (index >= 0 && index < programs.Count)
                p = programs[index];
            return p;
        }

        /// <summary>
        /// This function finds the program of a given name that is either active or otherwise of the
        /// highest rank.
        /// </summary>
        /// <param name="name">The name of the program we are looking for</param>
        /// <returns>The matrix program that correspond to the criteria or null, if we didn't find any program of that name</returns>
        public MatrixProgram findProgram(string name)
        {
            // An active program beats an inactive one, and among programs of equal activity the
            // higher Rank wins. On equal rank the earliest in the list is kept. Example: an
            // inactive rank 5 followed by an active rank 2 returns the rank 2 program.
            MatrixProgram found = null;
            foreach(MatrixProgram p in programs)
            {
                if(p.Name == name)
                {
                    //it's implied that found.IsActive cannot be true if found is null
                    if(found == null)
                        found = p;
                    else if (p.IsActive && !found.IsActive)
                        found = p;
                    else if (p.IsActive == found.IsActive && p.Rank > found.Rank)
                        found = p;
                }
            }
            return found;
        }

        /// <summary>
        /// With no player name, the restart time is rolled rather than asked for.
        /// </summary>
        public int restartNode()
        {
            return restartNode(null);
        }

        /// <summary>
        /// Without a player name, an extended test rolls from Response and System plus their
        /// modifiers, and the number of intervals it needed becomes the restart time. With a name,
        /// a dialog asks for hits, and the time is 10 / max(hits, 1) + 1 in integer math: 3 hits
        /// give 10/3 + 1 = 4, and 0 hits give 11.
        /// </summary>
        public virtual int restartNode(string playerName)
        {
            int restartTime = 0;
            if (string.IsNullOrEmpty(playerName))
            {
                DicePoolServiceProvider.TestResult result;
                // ResponseModifier is read here, before the programs are unloaded below, so the
                // load penalty of running programs still weighs on this roll.
                result = DicePoolServiceProvider.DicePool.rollExtendedTest((int)Response, (int)System, 0, 10, false, ResponseModifier + SystemModifier);
                restartTime = result.numberOfIntervalsNeeded;
            }
            else
            {
                UI.AskForTestResult netResult = new UI.AskForTestResult(playerName, UI.Messages.Response, (int)Response + ResponseModifier,
                    UI.Messages.System, (int)System + SystemModifier, 0);
                netResult.ShowDialog();
                restartTime = 10/Math.Max(netResult.Hits, 1)+1;
            }
            // Once the time is known, every program is unloaded and the manual modifiers are
            // zeroed; then both events fire so listeners refresh.
            foreach(MatrixProgram p in programs)
            {
                p.IsActive = false;
            }
            responseMod = signalMod = firewallMod = systemMod = 0;

            if (OnStatsChanged != null)
                OnStatsChanged(this, response,signal,firewall,system);
            InvokeOnProgramsChanged();

            return restartTime;
        }

        /// <summary>
        /// Each rating setter raises OnStatsChanged only on a real change, and the event carries
        /// the raw ratings without modifiers.
        /// </summary>
        public virtual uint Response
        {
            get { return response; }
            set
            {
                if (response != value)
                {
                    response = value;
                    if (OnStatsChanged != null)
                        OnStatsChanged(this, response, signal, firewall, system);
                }
            }
        }

        public virtual uint Signal
        {
            get { return signal; }
            set
            {
                if (signal != value)
                {
                    signal = value;
                    if (OnStatsChanged != null)
                        OnStatsChanged(this, response, signal, firewall, system);
                }
            }
        }

        public virtual uint System
        {
            get { return system; }
            set
            {
                if (system != value)
                {
                    system = value;
                    if (OnStatsChanged != null)
                        OnStatsChanged(this, response, signal, firewall, system);
                }
            }
        }

        public virtual uint Firewall
        {
            get { return firewall; }
            set
            {
                if (firewall != value)
                {
                    firewall = value;
                    if(OnStatsChanged != null)
                        OnStatsChanged(this,response,signal,firewall,system);
                }
            }
        }

        /// <summary>
        /// The PersonaLimit and ProcessorLimit setters raise no event.
        /// </summary>
        public virtual uint PersonaLimit
        {
            get { return personaLimit; }
            set { personaLimit = value; }
        }

        public virtual uint ProcessorLimit
        {
            get { return processorLimit; }
            set { processorLimit = value; }
        }

        public virtual String Comment { get; set; }

        /// <summary>
        /// Costs one point per full ProcessorLimit of loaded programs: 5 active programs with a
        /// limit of 2 give -(5/2) = -2. It expects a nonzero ProcessorLimit; zero makes the
        /// division throw DivideByZeroException.
        /// </summary>
        public virtual int ModifierDueToLoadedPrograms
        {
            get { return -(int)(getNbOfLoadedPrograms() / ProcessorLimit);  }
        }

        /// <summary>
        /// Reading returns the stored manual modifier plus the load penalty, but writing stores
        /// only the manual part, so a read can differ from what was written. Example: writing 2
        /// with a penalty of -1 reads back 1. The setter raises OnStatsChanged even when the value
        /// is unchanged.
        /// </summary>
        public int ResponseModifier
        {
            get { return responseMod + ModifierDueToLoadedPrograms; }
            set
            {
                responseMod = value;
                if (OnStatsChanged != null)
                    OnStatsChanged(this, response, signal, firewall, system);
            }
        }

        /// <summary>
        /// The Signal, Firewall and System modifiers are stored and read back as is, with no load
        /// penalty.
        /// </summary>
        public int SignalModifier
        {
            get { return signalMod; }
            set
            {
                signalMod = value;
                if (OnStatsChanged != null)
                    OnStatsChanged(this, response, signal, firewall, system);
            }
        }

        public int FirewallModifier
        {
            get { return firewallMod; }
            set
            {
                firewallMod = value;
                if (OnStatsChanged != null)
                    OnStatsChanged(this, response, signal, firewall, system);
            }
        }

        public int SystemModifier
        {
            get { return systemMod; }
            set
            {
                systemMod = value;
                if (OnStatsChanged != null)
                    OnStatsChanged(this, response, signal, firewall, system);
            }
        }

        public event MatrixNodeStatsChangedEventHandler OnStatsChanged;

        public event MatrixNodeProgramsChangedEventHandler OnProgramsChanged;

        protected void InvokeOnProgramsChanged()
        {
            if (OnProgramsChanged != null)
                OnProgramsChanged(this);
        }

        protected MatrixNode()
        {
            response = 1;
            signal = 0;
            firewall = 1;
            system = 1;
            personaLimit = 1;
            processorLimit = 1;
            programs = new List<MatrixProgram>();
        }

        private uint response;
        private uint signal;
        private uint firewall;
        private uint system;

        private int responseMod;
        private int signalMod;
        private int firewallMod;
        private int systemMod;

        private uint personaLimit;
        private uint processorLimit;

        /// <summary>
        /// Keeps programs in insertion order; the indexes returned by addProgram shift when an
        /// earlier program is removed.
        /// </summary>
        private List<MatrixProgram> programs;
    }

    /// <summary>
    /// Overrides the rating and limit setters so that System never exceeds Response and
    /// ProcessorLimit always equals System.
    /// </summary>
    public class Commlink : MatrixNode
    {
        public enum Mode : byte {AR, ColdVR, HotVR};
        public enum Visibility : byte {Active,Passive,Hidden,WirelessOff};

        public static string ModeToString(Mode m)
        {
            switch (m)
            {
                case Mode.AR:
                    return UI.Messages.AR;
                case Mode.ColdVR:
                    return UI.Messages.ColdSimVR;
                case Mode.HotVR:
                    return UI.Messages.HotSimVR;
                default:
                    return UI.Messages.Unknown;
            }
        }

        /// <summary>
        /// WirelessOff has no case of its own and maps to the Unknown text.
        /// </summary>
        public static string VisibilityToString(Visibility v)
        {
            switch (v)
            {
                case Visibility.Active:
                    return UI.Messages.Active;
                case Visibility.Passive:
                    return UI.Messages.Passive;
                case Visibility.Hidden:
                    return UI.Messages.Hidden;
                default:
                    return UI.Messages.Unknown;
            }
        }

        /// <summary>
        /// base.PersonaLimit and base.ProcessorLimit call MatrixNode's setters directly, because
        /// the overrides here ignore writes. System is still the base default of 1 at this point,
        /// so the processor limit starts at 1.
        /// </summary>
        public Commlink() : base()
        {
            base.PersonaLimit = 1;
            base.ProcessorLimit = System;
            curMode = Mode.AR;
            curVisibility = Visibility.Passive;
            isHotSimCapable = false;
            isActive = false;
        }

        /// <summary>
        /// Each rating is rank + (die + 1) / 2 - 2 in integer math, clamped to 1 through 6.
        /// Example: rank 3 with a die of 4 gives 3 + 2 - 2 = 3, and with a die of 6 gives 3 + 3 - 2
        /// = 4.
        /// </summary>
        public override void generateValues(int rank)
        {
            //http://www.shadowruntabletop.com/shadowrun-matrix-characters/
            int val = rank + ((DicePoolServiceProvider.DicePool.rollSingleDie() + 1)/2) - 2;
            if(val <= 0)
                val = 1;
            if (val > 6)
                val = 6;
            // Response is set before System, so the System roll below is capped at the new
            // Response; lowering Response may also pull the old System down first.
            Response = (uint)val;

            val = rank + ((DicePoolServiceProvider.DicePool.rollSingleDie() + 1) / 2) - 2;
            if (val <= 0)
                val = 1;
            if (val > 6)
                val = 6;
            Signal = (uint)val;

            val = rank + ((DicePoolServiceProvider.DicePool.rollSingleDie() + 1) / 2) - 2;
            if (val <= 0)
                val = 1;
            if (val > 6)
                val = 6;
            System = (uint)val;

            val = rank + ((DicePoolServiceProvider.DicePool.rollSingleDie() + 1) / 2) - 2;
            if (val <= 0)
                val = 1;
            if (val > 6)
                val = 6;
            Firewall = (uint)val;

            // Only ever sets the flag to true, and it writes the field directly, so no
            // OnConfigChanged is raised here.
            if (DicePoolServiceProvider.DicePool.rollSingleDie() >= 6)
                isHotSimCapable = true;
        }

        /// <summary>
        /// Shows the raw ratings without modifiers, in the order Response, Signal, Firewall, System
        /// that the format string expects.
        /// </summary>
        public override string ToString()
        {
            return String.Format(UI.Messages.Response_0_Signal_1_Firewall_2_System_3_, Response, Signal, Firewall, System);
        }

        /// <summary>
        /// Only the setter is overridden; the getter is inherited from the base. Lowering Response
        /// below System pulls System down with it, which also lowers ProcessorLimit. Example:
        /// setting Response to 3 while System is 4 leaves System at 3 and ProcessorLimit at 3.
        /// </summary>
        public override uint Response
        {
            set
            {
                base.Response = value;
                if (value < System)
                    System = value;
            }
        }

        /// <summary>
        /// A value above Response is cut to Response before it is stored; for example, 5 with
        /// Response 4 stores 4. ProcessorLimit is then set to the stored value through the base
        /// setter.
        /// </summary>
        public override uint System
        {
            set
            {
                if (value > Response)
                    value = Response;
                base.System = value;
                base.ProcessorLimit = value;
            }
        }

        /// <summary>
        /// Writes through the property are ignored; only base.PersonaLimit, called from inside the
        /// class, takes effect.
        /// </summary>
        public override uint PersonaLimit
        {
            set { }
        }

        public override uint ProcessorLimit
        {
            set { } //readonly for a commlink
        }

        /// <summary>
        /// Divides by ProcessorLimit plus SystemModifier, with the divisor raised to 1 if it is
        /// zero or less, so the division cannot fail. Example: System 3 with SystemModifier -1
        /// gives a divisor of 2, so 5 loaded programs cost -2; with a modifier of -4 the divisor
        /// becomes 1 and the cost -5. ResponseModifier in MatrixNode picks up this override.
        /// </summary>
        public override int ModifierDueToLoadedPrograms
        {
            get
            {
                int val = (int)ProcessorLimit + SystemModifier;
                if(val <= 0)
                    val = 1;
                return -(getNbOfLoadedPrograms() / val);
            }
        }

        /// <summary>
        /// Raised by the mode, visibility, on/off, name and hot-sim setters on a real change;
        /// rating changes go through OnStatsChanged instead.
        /// </summary>
        public event CommlinkConfigChangedEventHandler OnConfigChanged;

        /// <summary>
        /// If the flag changes while the mode is HotVR, the mode drops to ColdVR before the event,
        /// so listeners see both changes in a single OnConfigChanged.
        /// </summary>
        public bool HotSimCapable
        {
            get { return isHotSimCapable; }
            set
            {
                if (isHotSimCapable != value)
                {
                    isHotSimCapable = value;
                    if (curMode == Mode.HotVR)
                        curMode = Mode.ColdVR;
                    if (OnConfigChanged != null)
                        OnConfigChanged(this);
                }
            }
        }

        /// <summary>
        /// Accepts any Mode; the hot-sim check happens only in the HotSimCapable setter.
        /// </summary>
        public Mode UsageMode
        {
            get { return curMode; }
            set
            {
                if (curMode != value)
                {
                    curMode = value;
                    if (OnConfigChanged != null)
                        OnConfigChanged(this);
                }
            }
        }

        public Visibility WifiVisibility
        {
            get { return curVisibility; }
            set
            {
                if (curVisibility != value)
                {
                    curVisibility = value;
                    if (OnConfigChanged != null)
                        OnConfigChanged(this);
                }
            }
        }

        public bool Active
        {
            get { return isActive; }
            set
            {
                if (isActive != value)
                {
                    isActive = value;
                    if (OnConfigChanged != null)
                        OnConfigChanged(this);
                }
            }
        }

        /// <summary>
        /// The commlink's own name, reported through OnConfigChanged only when it actually changes.
        /// </summary>
        public string Name
        {
            get { return name; }
            set
            {
                if (name != value)
                {
                    name = value;
                    if (OnConfigChanged != null)
                        OnConfigChanged(this);
                }
            }
        }

        private bool isHotSimCapable;
        private bool isActive;
        private Mode curMode;
        private Visibility curVisibility;
        private string name;
    }
}
