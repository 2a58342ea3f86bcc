/*
 * Reports host facts: operating system and bitness, user and machine names, Word installation and
 * version, process bitness and a machine id.
 */
namespace Soltenor.Utilities.Enviroments
{
    public interface IEnviromentUtility
    {
        string GetOs();
        string GetOsBits();
        string GetUserName();
        string GetMachineName();
        bool IsWordInstalled { get;  }
        bool IsWordNewerThan2010 { get;  }
        bool Is64BitProcess { get; }
        string GetMachineId();
    }
}
