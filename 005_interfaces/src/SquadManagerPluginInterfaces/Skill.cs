/*
 * Result of GetSkill: a skill's value, its specialization text and its connected attribute's
 * value.
 */
namespace SquadManagerPluginInterfaces
{
    public class Skill
    {
        public int Value { get; set; }
        public string Specialization { get; set; }
        public int ConnectedAttributeValue { get; set; }
    }
}
