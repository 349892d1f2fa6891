/*
 * Eager singleton with a private constructor. Creating a microbe does nothing, and destroying one
 * clears that microbe's OnChangeBonuses.
 */
using System.Collections.Generic;
using UnityEngine;

public sealed class ChangeBonusListener
{
    static ChangeBonusListener _instance = new ChangeBonusListener();
    public static ChangeBonusListener Instance
    {
        get { return _instance; }
    }

    bool IsDelegateSet
    {
        get; set;
    } 

    private ChangeBonusListener()
    {
    }

    public void OnCreatePlayerMicrobe(List<MicrobeBehaviour> playerMicrobes)
    {

    }

    public void OnDestroyPlayerMicrobe(List<MicrobeBehaviour> playerMicrobes, MicrobeBehaviour destroyedMicrobe)
    {
        // Assigning null drops every handler on the destroyed microbe; the list argument is not
        // read.
        destroyedMicrobe.OnChangeBonuses = null;
    }
}
