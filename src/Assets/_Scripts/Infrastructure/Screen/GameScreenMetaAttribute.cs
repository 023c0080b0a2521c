/*
 * Tags a static GameScreen property; GameScreen's static constructor reads it to override the
 * level name and set the overlay and test flags.
 */
using System;

namespace Assets._Scripts.Infrastructure.Screen
{
    [AttributeUsage(AttributeTargets.Property)]
    class GameScreenMetaAttribute : Attribute    
    {
        public string LevelName { get; set; }
        public bool IsOverlay { get; set; }
        public bool IsTest { get; set; }
    }
}
