/*
 * Data handed to plugins: GetAttribute on the character interface takes one Type member and
 * returns an Attribute whose three integer values are each set independently.
 */
using System;

namespace SquadManagerPluginInterfaces
{
    public class Attribute
    {
        public enum Type
        {
            BOD,
            AGI,
            REA,
            STR,
            CHA,
            INT,
            LOG,
            WIL,
            EDG,
            MAG,
            RES,
            RESPONSE,
            SIGNAL,
            SYSTEM,
            FIREWALL
        }

        public int naturalValue { get; set; }
        public int augmentedValue { get; set; }
        public int currentModifier { get; set; }
    }
}
