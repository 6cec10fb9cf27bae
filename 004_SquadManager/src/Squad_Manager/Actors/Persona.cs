/*
 * Models a character's matrix icon, which runs through a commlink and tracks its own matrix
 * damage. In AR it mirrors the character's initiative through event subscriptions. In cold or hot
 * VR it rolls initiative from the commlink's Response plus the character's INT. Damage is capped
 * at a box count derived from the commlink's System, and the damage feeds the initiative modifier,
 * the crash state and biofeedback sent on to the character.
 */
using System;
using Squad_Manager.Equipment;
using DicePoolServiceProvider;
using Squad_Manager.UI;

namespace Squad_Manager.Actors
{
    public class Persona : Actor
    {
        private Commlink m_commlink;
        private CharManager m_char;
        private int m_damage;

        public Persona(string name, Commlink link, CharManager character)
            :
            base(name)
        {
            m_commlink = link;
            m_char = character;
            m_damage = 0;

            // The icon stays subscribed to the character's events for as long as the character
            // holds these handlers. The direct call below builds the first portrait so the icon
            // has one before any change event arrives.
            m_char.C.OnInitiativeChange += new ActorInitiativeChangedEventHandler(userInitiativeChanged);
            m_char.C.OnNameChange += new ActorNameChangedEventHandler(userNameChanged);
            m_char.C.OnPortraitChange += new ActorPortraitChangedEventHandler(userPortraitChanged);
            userPortraitChanged(m_char, m_char.C.getPortrait());
        }

        public override void startNewCombatTurn()
        {
            int initiative = 0;
            int response = 0;
            int passes = 0;
            if (canAct())
            {
                // In AR, initiative and passes come straight from the character. Cold VR uses
                // Response + ResponseModifier + INT with 2 passes, and hot VR adds 1 more with 3
                // passes.
                switch (m_commlink.UsageMode)
                {
                    case Commlink.Mode.AR:
                        initiative = m_char.C.getCurrentIni();
                        passes = m_char.C.getRemainingPasses();
                        break;

                    case Commlink.Mode.ColdVR:
                        response = (int)(m_commlink.Response) + m_commlink.ResponseModifier + m_char.C.getAttributeValue(Attribute.Type.INT);
                        passes = 2;
                        break;

                    case Commlink.Mode.HotVR:
                        response = (int)(m_commlink.Response) + m_commlink.ResponseModifier + m_char.C.getAttributeValue(Attribute.Type.INT) + 1;
                        passes = 3;
                        break;
                }

                // Rolls whenever no initiative was taken over, which includes AR when the
                // character's initiative is 0. In that case response stays 0. The result is
                // response + hits + damage modifier.
                if (initiative == 0)
                {
                    DicePoolServiceProvider.TestResult res = DicePoolServiceProvider.DicePool.rollSuccessTest(0, response, 0, 0, getDamageModifier());
                    initiative = response + res.totalHits + getDamageModifier();
                    // A critical glitch costs one pass, but never the last one.
                    if (res.wasCriticalGlitch && passes > 1)
                    {
                        passes--;
                    }
                }
            }
            else
            {
                initiative = 0;
                passes = 0;
            }
            setCurrentIniAndPasses(initiative, passes);
        }

        public int getBaseInitiative()
        {
            return (int)(m_commlink.Response) + m_commlink.ResponseModifier + m_char.C.getAttributeValue(Attribute.Type.INT);
        }

        public override bool canAct()
        {
            return !isCrashed();
        }

        public override int getTotalModifiers()
        {
            return getDamageModifier();
        }

        public override int getDamageModifier()
        {
            // A crashed icon gets -30. Otherwise one point is lost for every full 3 boxes of
            // damage, so 5 damage gives -1.
            if (!canAct())
                return -30;
            else
                return -(int)(getCurrentDamage() / 3.0);
        }

        public bool isCrashed()
        {
            if (getCurrentDamage() >= getDamageBoxes())
                return true;
            
            return false;
        }

        public void setDamage(int matrixDmg)
        {
            int previousDmg = m_damage;
            m_damage = matrixDmg;
            if (m_damage < 0)
                m_damage = 0;

            // Damage is clamped to 0..getDamageBoxes(). OnCrash fires only when the cap is reached
            // and the new damage exceeds the old, so repeated hits on a crashed icon don't fire it
            // again. Both change events fire on every call.
            if (m_damage >= getDamageBoxes())
            {
                m_damage = getDamageBoxes();
                if (m_damage > previousDmg)
                    if (OnCrash != null)
                        OnCrash();
            }

            if (OnDamageChange != null)
                OnDamageChange(m_damage);

            InvokeOnDamageRatioChange(getDamageRatio());
        }

        public void addDamage(int matrixDmg)
        {
            addDamage(matrixDmg, 0, 0);
        }

        public void addDamage(int matrixDmg, int stunDmg, int physDmg)
        {
            setDamage(m_damage + matrixDmg);
            // Biofeedback reaches the character only in VR. Cold VR turns both kinds into stun
            // (physical 0), hot VR passes them through as they are, and AR ignores them.
            switch (BaseCommlink.UsageMode)
            {
                case Commlink.Mode.ColdVR:
                    BaseCharacter.C.addDamage(0, physDmg + stunDmg);
                    break;
                case Commlink.Mode.HotVR:
                    BaseCharacter.C.addDamage(physDmg, stunDmg);
                    break;
                default:
                    break;
            }
        }

        public int getDamageBoxes()
        {
            // 8 plus half of System + SystemModifier, rounded half up. System 4 with modifier 1
            // gives 8 + (int)3.0 = 11 boxes.
            return 8 + (int)(((int)(m_commlink.System) + m_commlink.SystemModifier) / 2.0f + 0.5f);
        }

        public int getCurrentDamage()
        {
            return m_damage; 
        }

        public override float getDamageRatio()
        {
            return (float)getCurrentDamage() / getDamageBoxes();
        }

        public Commlink BaseCommlink
        {
            get { return m_commlink; }
        }

        public CharManager BaseCharacter
        {
            get { return m_char; }
        }

        public event IconDamageChangedEventHandler OnDamageChange;
        public event IconCrashedEventHandler OnCrash;

        public override string TypeName
        {
            get { return Messages.Persona; }
        }

        private void userInitiativeChanged(ActorManager sender, int ini, int passes)
        {
            // Only AR mirrors the character's initiative. In VR the persona keeps the value it
            // rolled itself.
            if (m_commlink.UsageMode == Commlink.Mode.AR)
            {
                setCurrentIniAndPasses(m_char.C.getCurrentIni(), m_char.C.getRemainingPasses());
            }
        }

        private void userNameChanged(ActorManager sender, string newName)
        {
            Name = string.Format(Messages.Icon_0_, newName);
        }

        private void userPortraitChanged(ActorManager sender, System.Drawing.Image newPortrait)
        {
            System.Drawing.Bitmap matricIcon = new System.Drawing.Bitmap(Properties.Resources.Matrixicon_bg);
            // The new portrait argument is ignored, and the image is read from the character
            // again. Each pixel of the 16x16 thumbnail is drawn as a 4x4 block, filling 64x64
            // pixels of the background icon.
            System.Drawing.Bitmap portrait = new System.Drawing.Bitmap(ActorManager.getPaddedThumbnail(16, true, m_char.C.getPortraitExtended()));
            using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(matricIcon))
            {
                for (int py = 0; py < 16; py++)
                    for (int px = 0; px < 16; px++)
                        g.FillRectangle(new System.Drawing.SolidBrush(portrait.GetPixel(px, py)), px * 4, py * 4, 4, 4);
            }
            setPortrait(matricIcon);
        }
    }
}
