/*
 * Keeps a per-type record of the command methods, marked with GameCommand, that it has registered
 * from live objects, and also hands each object to Opencoding's CommandHandlers. Methods whose
 * attribute is Unlocked are registered at once. The others wait until the EnableCheats console
 * command runs, which registers the locked methods of every recorded object and sets a flag so
 * that objects registered later get them straight away. Unregistering by object or by type removes
 * the recorded commands and the stored object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Commands.Attributes;
using JetBrains.Annotations;
using Opencoding.CommandHandlerSystem;
using UnityEngine;
using Object = System.Object;

namespace Commands
{
    public static class CommandsRegistrar
    {
        public static event Action                                     OnCheatsEnabled;
        private static readonly Dictionary<Type, HashSet<string>>      RegisteredCommands;
        private static readonly Dictionary<Type, object>               TypeToObject;
        private static     bool                                        _commandsUnlocked;

        static CommandsRegistrar()
        {
            RegisteredCommands           = new Dictionary<Type, HashSet<string>>();
            TypeToObject                 = new Dictionary<Type, object>();
            // Makes EnableCheats available as a console command as soon as the class is first
            // used.
            CommandHandlers.RegisterCommandHandler(EnableCheats);
        }
        
        public static void RegisterCommands(Object obj)
        {
            // Dictionary.Add throws ArgumentException if an object of the same type is already
            // registered, so a type must be unregistered before another instance of it is
            // registered.
            RegisteredCommands.Add(obj.GetType(), new HashSet<string>());
            TypeToObject.Add(obj.GetType(), obj);
            
            RegisterUnlockedCommands(obj);

            if (_commandsUnlocked)
            {
                RegisterLockedCommands(obj);
            }

            // Also register to Opencoding's CommandHandlers class
            CommandHandlers.RegisterCommandHandlers(obj);
        }
        
        public static void UnregisterCommands(Object obj)
        {
            UnregisterCommands(obj.GetType());
        }
        
        public static void UnregisterCommands(Type type)
        {
            // Unknown types are ignored, so unregistering twice does nothing the second time.
            if (!RegisteredCommands.ContainsKey(type))
            {
                return;
            }
            
            // Unregister all commands for this type
            foreach (string command in RegisteredCommands[type])
            {
                CommandHandlers.UnregisterCommandHandler(command);
            }
            
            RegisteredCommands.Remove(type);
            TypeToObject.Remove(type);

            CommandHandlers.UnregisterCommandHandlers(type);
        }
        
     
        private static void RegisterUnlockedCommands<T>(T obj)
        {
            RegisterHandlers(obj, a => a.Unlocked);
        }

        private static void RegisterLockedCommands<T>(T obj)
        {
            RegisterHandlers(obj, a => !a.Unlocked);
        }

        private static void RegisterHandlers<T>(T obj, Func<GameCommand, bool> attrSelector)
        {
            Type type = obj.GetType();

            foreach (MethodInfo m in type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                GameCommand attr = m.GetCustomAttribute<GameCommand>(true);
                
                // The selector splits registration into an unlocked pass and a locked pass, so
                // each method is offered once per pass.
                if (attr == null || !attrSelector(attr))
                {
                    continue;
                }
                
                // Names are tracked per type, so for an overloaded method name only the first
                // overload is registered and the rest are skipped with a warning.
                if (RegisteredCommands[type].Contains(m.Name))
                {
                    Debug.LogWarning(
                        $"Command {m.Name} is already registered");
                    continue;
                }
                
                // Only names accepted by TryRegisterCommand are recorded, so a rejected method is
                // not unregistered later.
                if (attr.TryRegisterCommand(m, obj))
                {
                    RegisteredCommands[type].Add(m.Name);
                }
            }
        }

        [UsedImplicitly]
        private static void EnableCheats()
        {
            DebugConsoleController debugConsoleController = UnityEngine.Object.FindObjectOfType<DebugConsoleController>();
            // With no console in the scene, cheats stay locked and the EnableCheats command
            // remains registered.
            if (!debugConsoleController)
            {
                return;
            }

            debugConsoleController.StartCoroutine(HandleEnableCheats(debugConsoleController));
        }

        private static IEnumerator HandleEnableCheats(DebugConsoleController debugConsoleController)
        {
            // Kinyitja/becsukja a konzolt. Ez azért kell, mert NULL refet dobál, ha ezt azonnal csinálod, mikor még nem nyitott a konzol.
            debugConsoleController.ChangeState();
            
            yield return null;
            
            _commandsUnlocked = true;
            OnCheatsEnabled?.Invoke();
            
            // Only the HashSet values are changed here, not the dictionary itself, so this loop
            // over it is not disturbed.
            foreach (var kvp in RegisteredCommands)
            {
                RegisterLockedCommands(TypeToObject[kvp.Key]);
            }
            
            // The command is removed once it has run, so the unlock cannot run again.
            CommandHandlers.UnregisterCommandHandler("EnableCheats");
            
            Debug.Log("Cheats enabled - YOU TAKE RESPONSIBILITY FOR ALL THE BUGS NOW!!!");
            
            yield return null;
            
            // This second toggle puts the console back into the state it had before the first
            // toggle.
            debugConsoleController.ChangeState();
        }
        
    }
}
