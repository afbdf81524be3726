/*
 * Starts the main menu, then runs commands from standard input.
 */
using System;

Host.Start();
Host.Run(Console.In);
