/*
 * Builds ISyteTec and IPlatformBridge instances by platform name from two registries of
 * constructor delegates. The static constructor scans the types of every loaded assembly and runs
 * the class constructor of each type marked StaticSyteTecInitializer or
 * StaticPlatformBridgeInitializer, so any registration those constructors perform happens before
 * the first lookup. Registration keeps the first delegate stored under a name. The Construct
 * methods invoke the matching delegate, or log an error and return null.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Belledex
{
    internal static class BridgeFactory
    {
        public delegate ISyteTec SyteTecConstructor();
        public delegate IPlatformBridge PlatformBridgeConstructor();

        static readonly Dictionary<string, SyteTecConstructor> _syteTecConstructors;
        static readonly Dictionary<string, PlatformBridgeConstructor> _platformBridgeConstructors;

        static BridgeFactory()
        {
            // Both dictionaries must exist before the assembly scan, because class constructors
            // run by the scan may call the Register methods on this class while its own static
            // constructor is still running.
            _syteTecConstructors = new Dictionary<string, SyteTecConstructor>();
            _platformBridgeConstructors = new Dictionary<string, PlatformBridgeConstructor>();

            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                foreach (var type in assembly.GetTypes())
                {
                    // Only NotSupportedException is caught, so a type that raises it is skipped
                    // and the scan goes on with the next type.
                    try
                    {
                        if (Attribute.GetCustomAttribute(type, typeof(StaticSyteTecInitializer)) != null)
                        {
                            // The runtime runs a class constructor at most once, so a type
                            // carrying both attributes is initialized only once despite the two
                            // checks.
                            RuntimeHelpers.RunClassConstructor(type.TypeHandle);
                        }

                        if (Attribute.GetCustomAttribute(type, typeof(StaticPlatformBridgeInitializer)) != null)
                        {
                            RuntimeHelpers.RunClassConstructor(type.TypeHandle);
                        }
                    }
                    catch (NotSupportedException) { }
                }
            }
        }

        /// <summary>
        /// Names are compared with the default case-sensitive, ordinal string comparer. A second
        /// registration under an existing name logs an error and leaves the first delegate in
        /// place.
        /// </summary>
        public static void RegisterSyteTecConstructor(string platformName, SyteTecConstructor syteTecConstructor)
        {
            if (_syteTecConstructors.ContainsKey(platformName))
            {
                Debug.LogError("Factory already contains constructor for " + platformName);
                return;
            }

            _syteTecConstructors.Add(platformName, syteTecConstructor);
        }

        public static void RegisterPlatformBridgeConstructor(string platformName, PlatformBridgeConstructor platformBridgeConstructor)
        {
            if (_platformBridgeConstructors.ContainsKey(platformName))
            {
                Debug.LogError("Factory already contains constructor for " + platformName);
                return;
            }

            _platformBridgeConstructors.Add(platformName, platformBridgeConstructor);
        }

        /// <summary>
        /// The delegate is invoked on every call, so the caller gets whatever it returns. For
        /// example, ConstructSyteTec("X") before anything is registered under "X" logs an error and
        /// returns null.
        /// </summary>
        public static ISyteTec ConstructSyteTec(string bridgeName)
        {
            SyteTecConstructor syteTecConstructor;
            if (_syteTecConstructors.TryGetValue(bridgeName, out syteTecConstructor))
            {
                return syteTecConstructor();
            }
            else
            {
                Debug.LogError("Factory doesn't contain Sytetec constructor for " + bridgeName);
                return null;
            }
        }

        /// <summary>
        /// Same contract as ConstructSyteTec: returns null for an unregistered name.
        /// </summary>
        public static IPlatformBridge ConstructPlatformBridge(string bridgeName)
        {
            PlatformBridgeConstructor platformBridgeConstructor;
            if (_platformBridgeConstructors.TryGetValue(bridgeName, out platformBridgeConstructor))
            {
                return platformBridgeConstructor();
            }
            else
            {
                Debug.LogError("Factory doesn't contain platform bridge constructor for " + bridgeName);
                return null;
            }
        }
    }
}
