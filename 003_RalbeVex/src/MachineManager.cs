/*
 * Tracks the machines of a level and passes game events on to them after a delay. Init must run
 * first: it sets the instance that the static AddMachine relies on, loads the machine prefabs by
 * name from Resources, and creates an empty list for each virtual machine id from GameConst.
 * Machines register in allLevelMachines as they initialise. Step changes and virtual-machine
 * checks then run on the registered entries, and ClearMachineInstance or DestroyMachine removes
 * them.
 */
using System.Collections.Generic;
using UnityEngine;

public class MachineManager : MonoBehaviour
{
    /// <summary>
    /// Maps each machine to its type. It is created on the first AddMachine and replaced by
    /// ClearMachineInstance.
    /// </summary>
    public Dictionary<MachineCoverage, MachineType> allLevelMachines;
    public static MachineManager instance;

    public const string MACHN_PATH = "Prefabs/Machines/";

    public Dictionary<string, GameObject> machinePrefabs;
    /// <summary>
    /// Maps each virtual machine id to the live machines of that id. Only ids from GameConst get a
    /// list, so AddVirtualMachine throws for any other id.
    /// </summary>
    public Dictionary<string, List<MachineCoverage>> virtualMachines;

    public void Init()
    {
        instance = this;
        LoadAllMachinePrefabs();
        GetAllVirtualMachines();
    }

    private void GetAllVirtualMachines()
    {
        virtualMachines = new Dictionary<string, List<MachineCoverage>>();
        List<string> machines = GameConst.GetAllVirtualMachine();
        for (int i = 0; i < machines.Count; i++)
        {
            virtualMachines.Add(machines[i], new List<MachineCoverage>());
        }
    }

    private void LoadAllMachinePrefabs()
    {
        machinePrefabs = new Dictionary<string, GameObject>();
        Object[] allMachines = Resources.LoadAll<GameObject>(MACHN_PATH);
        for (int i = 0; i < allMachines.Length; i++)
        {
            // Keys are asset names, so two prefabs with the same name make Add throw.
            machinePrefabs.Add(allMachines[i].name, (GameObject)allMachines[i]);
        }
    }

    public static void AddMachine(MachineCoverage machine)
    {
        if (instance.allLevelMachines == null)
        {
            instance.allLevelMachines = new Dictionary<MachineCoverage, MachineType>();
        }
        // Dictionary.Add throws if the same machine registers twice.
        instance.allLevelMachines.Add(machine, machine.machineTpe);
    }

    /// <summary>
    /// every time steps number changed this function will be noticed.
    /// </summary>
    public void CheckMachinesAfterStepChanged(float delay = -1f)
    {
        // -1 means no delay was given, so the delay stored in the last context is used. Any other
        // value, 0 included, is used as given.
        float toRun = delay == -1f ? BattleScreen.instance.lastContext.lastDelay4CheckMachines : delay;
        GameUtils.WaitForSecondsDo(toRun, () =>
        {
            foreach (var entry in allLevelMachines)
            {
                entry.Key.DoStepsChangeWork();
            }
        });
    }

    public MachineCoverage AddVirtualMachine(string id, MachineCoverage machine)
    {
        virtualMachines[id].Add(machine);
        return machine;
    }

    public void ClearMachineInstance()
    {
        // Level machines are only forgotten here, not destroyed. Virtual machines are destroyed,
        // and their lists are then rebuilt empty by GetAllVirtualMachines.
        allLevelMachines = new Dictionary<MachineCoverage, MachineType>();
        foreach (var entry in virtualMachines)
        {
            for (int i = 0; i < entry.Value.Count; i++)
            {
                // should delete intence but not list entry;
                if (entry.Value[i] != null)
                {
                    DestroyObject(entry.Value[i].gameObject);
                }
            }
        }
        GetAllVirtualMachines();
    }

    // delay time before do check
    public float DoVirtualMachineCheck(ToBeWipedBtnBehaviour target = null, float delay = -1f)
    {
        float toRun = delay == -1f ? BattleScreen.instance.lastContext.lastDelay4CheckMachines : delay;
        GameUtils.WaitForSecondsDo(toRun, () =>
        {
            foreach (var entry in virtualMachines)
            {
                for (int i = 0; i < entry.Value.Count; i++)
                {
                    entry.Value[i].DoVirtualMachineCheck(target);
                }
            }
        });
        // The maximum is read when the call returns, while the checks above run only after the
        // delay.
        return GetMaxEvaluateUsedTime();
    }

    public float GetMaxEvaluateUsedTime()
    {
        float time = 0f;
        foreach (var entry in virtualMachines)
        {
            for(int i = 0;i<entry.Value.Count;i++)
            {
                if(entry.Value[i] != null && time < entry.Value[i].actionUsedTime)
                {
                    time = entry.Value[i].actionUsedTime;
                }
            }
        }
        return time;
    }

    // when a worker dead(fire ball is shotted) call this to destroy it.
    public void DestroyMachine(MachineCoverage target)
    {
        // Only a registered machine's object is destroyed here. A machine that is not registered
        // is still taken out of its virtual list below.
        if (allLevelMachines.ContainsKey(target))
        {
            DestroyObject(target.gameObject);
            allLevelMachines.Remove(target);
        }
        // This removes just this machine from its id's list; the other machines of the id stay.
        if (virtualMachines.ContainsKey(target.id))
        {
            virtualMachines[target.id].Remove(target);
        }
    }
}
