/*
 * Result of a text input prompt: an Ok flag and the entered text.
 */
namespace ZalbeRia.TechMobile.Core.Platform
{
    public class InputResponse
    {
        public bool Ok { get; set; }
        public string Text { get; set; }
    }
}
