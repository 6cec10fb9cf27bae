/*
 * Declares the delegate types used for change notifications on actors, ammunition, armor,
 * attributes, commlinks, characters, matrix icons, nodes and programs. Most of them pass the
 * changed object as the first argument, followed by the new values. The armor, damage, edge,
 * overflow, knockdown and icon delegates carry no sender, so a subscriber knows the source only
 * from the event it subscribed to.
 */
using System;
using Squad_Manager.Actors;
using Squad_Manager.Equipment;

namespace Squad_Manager
{
    #region --- D E L E G A T E S ---
    /// <summary>
    /// The ratio is passed as a float, unlike the integer damage counts used by the character
    /// delegates.
    /// </summary>
    public delegate void ActorDamageRatioChangedEventHandler(ActorManager sender, float newRatio);
    public delegate void ActorInitiativeChangedEventHandler(ActorManager sender, int initiative, int passes);
    public delegate void ActorNameChangedEventHandler(ActorManager sender, String newName);
    public delegate void ActorNscStatusChangedEventHandler(ActorManager sender, bool isNSC);
    public delegate void ActorPortraitChangedEventHandler(ActorManager sender, System.Drawing.Image newPortrait);
    public delegate void ActorSelectionChangedEventHandler(ActorManager sender, bool selected);
    public delegate void ActorWasChangedEventHandler(ActorManager sender);
    public delegate void ActorGlitched(ActorManager sender, bool wasCritical, String contextHint);
    public delegate void ActorForceUpdate(ActorManager sender);
    public delegate void ActorMessageEventHandler(ActorManager sender, String message);
    public delegate void ActorFileWasChangedEventHandler(ActorManager sender, String filename);

    public delegate void AmmunitionChangedEventHandler(Ammunition sender, int remaining);

    /// <summary>
    /// The only payload is the flag; the armor object is not passed.
    /// </summary>
    public delegate void ArmorWasDamagedEventHandler(bool isBallisticDamage);

    public delegate void AttributeValueChangedEventHandler(Squad_Manager.Actors.Attribute sender, int natural, int augmented);

    public delegate void CommlinkConfigChangedEventHandler(Commlink sender);

    public delegate void CharacterArmorChangedEventHandler(int ballistic, int impact);
    public delegate void CharacterDamageChangedEventHandler(int physical, int stun, int overflow);
    public delegate void CharacterEdgeChangedEventHandler(int remaining, int total);
    public delegate void CharacterKnockedDownEventHandler();
    public delegate void CharacterMagicChangedEventHandler(Character sender, Character.Awakened status, Squad_Manager.Actors.Attribute magicOrResonance);
    public delegate void CharacterMetatypeChangedEventHandler(Character sender, Character.Race metatype);
    public delegate void CharacterOverflowChangedEventHandler(int overflow, bool isStabilized);
    public delegate void CharacterWeaponsChangedEventHandler(Character sender);


    public delegate void IconCrashedEventHandler();
    public delegate void IconDamageChangedEventHandler(int matrix);

    public delegate void MatrixNodeProgramsChangedEventHandler(MatrixNode sender);
    /// <summary>
    /// Node stats are passed as unsigned values in the order response, signal, firewall, system.
    /// </summary>
    public delegate void MatrixNodeStatsChangedEventHandler(MatrixNode sender, uint response, uint signal, uint firewall, uint system);

    public delegate void MatrixProgramChanged(MatrixProgram sender);
    #endregion
}
