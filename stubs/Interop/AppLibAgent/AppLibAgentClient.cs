// Stand-in for the platform's application library agent client (AppLibAgentClient COM server),
// which knows the newer component versions cached on this machine. This one reads the agent's
// component list from a file, one component a line: Name|Version|Path (AgentComponentsFile).
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace AppLibAgentClient
{
    public enum ResultType
    {
        RESULT_OK = 0,
        RESULT_ERROR = 1
    }

    public enum ComponentType
    {
        ALL_COMPONENTS = 0
    }

    public class CoComponent
    {
        public string Name { get; set; }
        public string Version { get; set; }
        public string Path { get; set; }
    }

    public interface ICoAppLibAgentClient
    {
        ResultType GetComponentListSync(ComponentType componentType, out CoComponent[] components);
        ResultType GetComponentSync(string name, ref CoComponent component);
    }

    [ComImport, Guid("2F4D6B8A-1C3E-4A5B-9D7F-6E8A0B2C4D13"), CoClass(typeof(CoAppLibAgentClientClass))]
    public interface CoAppLibAgentClient : ICoAppLibAgentClient
    {
    }

    public class CoAppLibAgentClientClass : CoAppLibAgentClient
    {
        /// <summary>The agent's component list: AppLibAgent\Components.txt under the local application data folder.</summary>
        public static string AgentComponentsFile = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "AppLibAgent", "Components.txt");

        public ResultType GetComponentListSync(ComponentType componentType, out CoComponent[] components)
        {
            if (!File.Exists(AgentComponentsFile))
            {
                components = new CoComponent[0];
                return ResultType.RESULT_ERROR;
            }
            components = File.ReadAllLines(AgentComponentsFile)
                .Select(line => line.Split('|'))
                .Where(parts => parts.Length >= 3)
                .Select(parts => new CoComponent { Name = parts[0].Trim(), Version = parts[1].Trim(), Path = parts[2].Trim() })
                .ToArray();
            return ResultType.RESULT_OK;
        }

        public ResultType GetComponentSync(string name, ref CoComponent component)
        {
            CoComponent[] components;
            if (GetComponentListSync(ComponentType.ALL_COMPONENTS, out components) != ResultType.RESULT_OK)
            {
                return ResultType.RESULT_ERROR;
            }
            component = components.FirstOrDefault(c => c.Name == name);
            return component == null ? ResultType.RESULT_ERROR : ResultType.RESULT_OK;
        }
    }
}
