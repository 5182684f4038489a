/*
 * Prints the runtime type names of a new Character and a new King.
 */
using System;
using HeadFirstDesignPatterns.Strategy.Character;

Console.WriteLine("Made a " + new Character().GetType().Name);
Console.WriteLine("Made a " + new King().GetType().Name);
