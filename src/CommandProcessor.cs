/*
 * Routes console command arguments through a tree of processors, each mapping keywords to
 * listeners, which may themselves be processors. Each level reads the argument after its own
 * keyword and passes the whole array, plus that index, to the matching listener. Help, usage text
 * and completion walk the same tree by advancing the index level by level. A processor built with
 * a null keyword takes its first sub-command from index zero.
 */
using System;
using System.Collections.Generic;
using GarageGames.Torque.Core;
using Microsoft.Xna.Framework;

namespace PlatformerStarter
{
   public class CommandProcessor : ICommandListener
   {
      public CommandProcessor(string keyword)
      {
         _keyword = keyword;
      }

      // Add a listener for a keyword
      public void AddCommandListener(string keyword, ICommandListener listener)
      {
         // Uses the indexer, so registering an existing keyword replaces the earlier listener
         // instead of throwing.
         _mapListeners[keyword] = listener;
      }

      // Process the arguments
      public virtual bool OnCommand(string[] arguments)
      {
         return OnCommand(arguments, 0);
      }

      public virtual bool OnCommand(string[] arguments, int startArgument)
      {
         // The argument at startArgument is this processor's own keyword, so the sub-command is
         // the next one. Example: for "cam zoom 2" on a processor keyed "cam" at index 0, "zoom"
         // at index 1 is looked up.
         int nextIndex = (startArgument + 1);
         // A keyword-less root has no keyword word to skip, so its sub-command sits at index zero.
         if (startArgument == 0 && _keyword == null)
         {
            nextIndex = 0;
         }

         // A keyword typed alone names no sub-command.
         if (nextIndex >= arguments.Length)
         {
            DevConsole.Error("Missing argument");
            return false;
         }

         if (_mapListeners.ContainsKey(arguments[nextIndex]))
         {
            // The listener gets the index of its own keyword, matching the startArgument
            // convention this method uses.
            bool result = _mapListeners[arguments[nextIndex]].OnCommand(arguments, nextIndex);
            if (!result)
            {
               DevConsole.Error(arguments[nextIndex] + " failed.");
               // Starts help at the failed sub-command, so help shows that listener's usage or
               // recurses into it.
               ShowHelp(arguments, nextIndex);
            }
            return result;
         }

         DevConsole.Error("Invalid argument '" + arguments[nextIndex] + "'");
         return false;
      }

      public void ShowHelp(string[] arguments)
      {
         ShowHelp(arguments, 0);
      }

      // Show help for the command processor
      public void ShowHelp(string[] arguments, int startArgument)
      {
         int nextIndex = startArgument;
         // Past the end of the array, this level describes itself rather than a child.
         if (arguments.Length > nextIndex)
         {
            string nextAction = arguments[nextIndex];
            if (_mapListeners.ContainsKey(nextAction))
            {
               CommandProcessor childProcessor = _mapListeners[nextAction] as CommandProcessor;
               if (childProcessor != null)
               {
                  // Recurse into child processor
                  childProcessor.ShowHelp(arguments, startArgument + 1);
               }
               else
               {
                  // Description and usage are concatenated directly; a null from the base
                  // GetDescription becomes an empty string.
                  DevConsole.Log(arguments[startArgument] + ": " + _mapListeners[nextAction].GetDescription() + " USAGE: " + nextAction + " " + _mapListeners[nextAction].GetUsage());
               }
            }
            else
            {
               DevConsole.Warning(arguments[startArgument] + ": The argument '" + nextAction + "' is unrecognized.");
            }
         }
         else
         {
            // At index zero there is no preceding keyword to label the output, so nothing is
            // logged.
            if (startArgument > 0)
               DevConsole.Log(arguments[startArgument - 1] + ": " + GetDescription() + " USAGE: " + GetUsage());
         }
      }

      /// <summary>
      ///  Returns the command description
      /// </summary>
      /// <returns>The command description as a string</returns>
      public virtual string GetDescription()
      {
         return null;
      }

      /// <summary>
      ///  Returns the command usage
      /// </summary>
      /// <returns>The command usage as a string</returns>
      public virtual string GetUsage()
      {
         return GetUsage(_keyword);
      }

      public virtual string GetUsage(string usage)
      {
         // With no listeners the usage comes back unchanged, which may be null for a keyword-less
         // processor.
         if (_mapListeners.Count > 0)
         {
            usage += " <";

            foreach (KeyValuePair<string, ICommandListener> pair in _mapListeners)
            {
               usage += pair.Value.GetUsage() + "|";
            }

            // Drops the trailing separator. Example: "cam" with children usages "zoom" and "pan"
            // becomes "cam <zoom|pan>".
            usage = usage.Substring(0, usage.Length - 1);
            usage += ">";
         }
         return usage;
      }

      public void ListCompletionOptions(string[] arguments)
      {
         ListCompletionOptions(arguments, 0);
      }

      public void ListCompletionOptions(string[] arguments, int startArgument)
      {
         string firstArg;
         // The typed text is trimmed and lowercased before both the key lookup and the prefix
         // match.
         firstArg = arguments[startArgument].Trim().ToLower();
         // Descends only when more arguments follow, so the last word is always completed at the
         // current level.
         if (startArgument < arguments.Length - 1)
         {
            if (_mapListeners.ContainsKey(firstArg))
            {
               ICommandListener listener = _mapListeners[firstArg];
               if (listener is CommandProcessor)
               {
                  (listener as CommandProcessor).ListCompletionOptions(arguments, startArgument + 1);
                  return;
               }
            }
         }

         foreach (KeyValuePair<string, ICommandListener> pair in _mapListeners)
         {
            // An empty last argument matches every key, listing all options.
            if (pair.Key.StartsWith(firstArg))
               DevConsole.Log("\t" + pair.Key + " " + pair.Value.GetUsage(), Color.Yellow, true);
         }
      }

      protected Dictionary<string, ICommandListener> _mapListeners = new Dictionary<string, ICommandListener>();
      private string _keyword;
   }
}
