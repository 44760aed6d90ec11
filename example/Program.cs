// The start: boots the game on the engine stand-in and reads typed commands, one a line.
using System;
using UnityEngine;

namespace Example
{
    public static class Program
    {
        public static void Main()
        {
            Host.Boot();
            Console.WriteLine(Host.Show());
            Console.WriteLine("Commands: " + Host.Commands);
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                string output = Host.Execute(line);
                if (output == null)
                {
                    break;
                }
                Console.WriteLine(output);
            }
            PlayerPrefs.Save();
        }
    }
}
