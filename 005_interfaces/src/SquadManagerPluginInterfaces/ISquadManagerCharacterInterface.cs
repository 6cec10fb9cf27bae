using System;
using System.Drawing;

namespace SquadManagerPluginInterfaces
{
    public interface ISquadManagerCharacterInterface
    {
        string Name { get; }

        Image GetImage(int maxSize = 0); // 0 (default): return original image; 1 or higher: return resized image with this maximum size
        bool NPC { get; }
        string Type { get; }
        string Description { get; }
        void AppendToDescription(string text);

        Attribute GetAttribute(Attribute.Type type);
        float GetEssence();
        Skill GetSkill(string name);
        int GetPool(string name);

        int GetRemainingEdge();
        bool UseEdge();
        int ChangeEdge(int delta);
        bool BurnEdge();

        /// <summary>
        /// Overloads differ only by argument count: three ints mean Attribute, Skill, Mod and two
        /// ints mean Pool, Target, never Attribute, Skill.
        /// </summary>
        TestResultSuccess GetTestResult(int Attribute, int Skill, int Mod);
        TestResultSuccess GetTestResult(int Pool);

        /// <summary>
        /// Adding a Target turns a plain success result into a TestResultExtended.
        /// </summary>
        TestResultExtended GetTestResult(int Attribute, int Skill, int Mod, int Target);
        TestResultExtended GetTestResult(int Pool, int Target);

        ConditionMonitor GetDamage();
        void SetDamage(int stun, int physical, int overflow, bool stable);

        // tags offer a way for plugins to offer additional character data to other plugins or to save settings
        void SetTag(string key, string value);
        string GetTag(string key);
        void ClearTag(string key);
    }
}
