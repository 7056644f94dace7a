/*
 * Reads commands from standard input, one per line, and calls methods on three plug-in objects by
 * reflection, printing each result as JSON or an error message. Main loads the plug-in assembly
 * beside the executable and creates one instance per SDK interface through Create, which wires up
 * event printing through Hook and stores the instance in the shared Plugins map. Call picks
 * interface methods by name, generic argument and argument count, converts the words with Convert,
 * and invokes the first overload whose words all convert. When that call returns a new object of
 * the plug-in's own class, the new object is disposed of the old one and takes its place.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using GALSAREN.Plugin.ParameterSet;
using GALSAREN.Plugin.Statistic;
using GALSAREN.Plugin.Statistic.V2;
using GALSAREN.Plugin.V5.ParameterSet;
using Newtonsoft.Json;

namespace PluginHost
{
    /// <summary>
    /// A short example host: creates the P5 plug-in classes as PTS does and calls their methods through the
    /// SDK interfaces, one command a line: statistic|incidents|parameters &lt;Method&gt; [args...]
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Keyed by the command word; Call reads and replaces entries, so later commands reach
        /// whichever instance was stored last.
        /// </summary>
        private static readonly Dictionary<string, object> Plugins = new Dictionary<string, object>();

        public static void Main()
        {
            var folder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            // The assembly file must sit in the same folder as the host executable.
            var types = Assembly.LoadFrom(Path.Combine(folder, "Elvifen.P5.Plugin.dll")).GetTypes();
            Plugins["statistic"] = Create(types, typeof(IStatisticReader));
            Plugins["incidents"] = Create(types, typeof(IIncidentReader));
            Plugins["parameters"] = Create(types, typeof(IParameterVectorV5));

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                // Splitting on spaces with empty entries dropped means no argument can contain a
                // space; a blank line yields no words and is skipped.
                var words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0) continue;
                try
                {
                    // With only one word the method name is empty, which matches no method and
                    // ends in MissingMethodException.
                    Console.WriteLine(Call(words[0], words.Length > 1 ? words[1] : "", words.Skip(2).ToArray()));
                }
                catch (Exception e)
                {
                    // Reflection wraps exceptions thrown inside the plug-in in
                    // TargetInvocationException, so the inner message is shown instead.
                    Console.WriteLine("error: " + (e is TargetInvocationException ? e.InnerException : e).Message);
                }
            }
        }

        private static object Create(Type[] types, Type sdkInterface)
        {
            // Single throws unless exactly one class in the assembly implements the interface.
            return Hook(Activator.CreateInstance(types.Single(t => t.IsClass && sdkInterface.IsAssignableFrom(t))));
        }

        private static object Hook(object plugin)
        {
            if (plugin is IParameterVector)
            {
                // The handler is built as a plain EventHandler, so AddEventHandler needs each
                // event of IParameterVector to use that delegate type.
                foreach (var sdkEvent in typeof(IParameterVector).GetEvents())
                    sdkEvent.AddEventHandler(plugin, new EventHandler((sender, args) => Console.WriteLine("event: " + sdkEvent.Name)));
            }

            return plugin;
        }

        private static string Call(string pluginName, string methodName, string[] args)
        {
            if (!Plugins.TryGetValue(pluginName, out var plugin))
                throw new ArgumentException($"no plug-in '{pluginName}'");

            // A generic method is named with one type argument, e.g. GetParameterValue<System.String>.
            var name = methodName.Split('<')[0];
            // For "GetParameterValue<System.Int32>" the name is "GetParameterValue" and the type
            // text is "System.Int32"; Type.GetType throws if that text does not resolve.
            var typeArgument = name == methodName ? null : Type.GetType(methodName.Substring(name.Length + 1).TrimEnd('>'), true);
            var methods = plugin.GetType().GetInterfaces().SelectMany(i => i.GetMethods())
                .Where(m => m.Name == name && m.IsGenericMethodDefinition == (typeArgument != null) && m.GetParameters().Length == args.Length)
                .Select(m => typeArgument == null ? m : m.MakeGenericMethod(typeArgument))
                .OrderBy(m => m.GetParameters().Count(p => p.ParameterType == typeof(string))); // a string takes any word
            foreach (var method in methods)
            {
                object[] values;
                try
                {
                    values = method.GetParameters().Select((p, i) => Convert(args[i], p.ParameterType)).ToArray();
                }
                catch (Exception)
                {
                    // A word that fails to convert moves on to the next overload rather than
                    // failing the command.
                    continue;
                }

                var result = method.Invoke(plugin, values);
                if (method.ReturnType == typeof(void)) return "ok";
                // A result of any other type, null included, is printed as JSON.
                if (result?.GetType() != plugin.GetType()) return JsonConvert.SerializeObject(result);

                // A new plug-in instance (CreateForDevice, CreateInstance) takes the place of the old one.
                ((IDisposable)plugin).Dispose();
                Plugins[pluginName] = Hook(result);
                return JsonConvert.SerializeObject(result.GetType().Name);
            }

            // Reached when no candidate exists or none accepts the words.
            throw new MissingMethodException($"{pluginName} has no method '{methodName}' with {args.Length} arguments of these types");
        }

        private static object Convert(string arg, Type type)
        {
            if (type == typeof(string)) return arg;
            // Enum names match ignoring case.
            if (type.IsEnum) return Enum.Parse(type, arg, true);
            if (type == typeof(DateTime)) return DateTime.Parse(arg, CultureInfo.InvariantCulture);
            if (type == typeof(TimeSpan)) return TimeSpan.Parse(arg, CultureInfo.InvariantCulture);
            // A list of DateTime values is given as one word with the values separated by commas.
            if (type == typeof(List<DateTime>))
                return arg.Split(',').Select(d => DateTime.Parse(d, CultureInfo.InvariantCulture)).ToList();
            // Other types go through ChangeType with the invariant culture, so decimals use a dot.
            return System.Convert.ChangeType(arg, type, CultureInfo.InvariantCulture);
        }
    }
}
