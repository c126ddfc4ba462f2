/*
 * Turns a bool into the yes/no words used as command parameters.
 */
namespace Chameleon.Extensions
{
    public static class CommandsExtension
    { 
        public static string ToCommandParam(this bool value)
        {
            return value ? "yes" : "no";
        }
    }
}
