/*
 * Holds the definition objects for ties, hats, avatars, experience levels and wallets. Awake
 * creates them empty and SetupDefs fills them from one JSON config, so Awake must run before
 * SetupDefs.
 */
using UnityEngine;

public class DefinitionsManager : Singleton<DefinitionsManager>
{
    public TiesDefinition tiesDefinitions;
	public HatsDefinition hatsDefinitions;
	public AvatarsDefinition avatarsDefinition;
	public UserExperienceDefinition expirienceByLevelDefinition;
	public WalletsDefinition walletsDefinition;

    protected override void Awake()
    {
        base.Awake();
        hatsDefinitions = new HatsDefinition();
		tiesDefinitions = new TiesDefinition();
	    avatarsDefinition = new AvatarsDefinition();
	    expirienceByLevelDefinition = new UserExperienceDefinition();
		walletsDefinition = new WalletsDefinition();
    }

    /// <summary>
    /// Это точка инициализации для всех наших дефинишинов.
    /// </summary>
    /// <param name="jsonConfig"></param>
    public void SetupDefs(JSONObject jsonConfig)
	{
		hatsDefinitions.SetDefs(jsonConfig.GetField("hats"));
	    tiesDefinitions.SetDefs(jsonConfig.GetField("ties"));
	    avatarsDefinition.SetDefs(jsonConfig.GetField("avatars"), jsonConfig.GetField("avatarPacks"));
	    // Experience rules and wallet receive their field printed back as compact JSON text, while
	    // the others receive JSONObject nodes; avatars also get the avatarPacks field.
	    expirienceByLevelDefinition.SetDefs(jsonConfig.GetField("expRules").Print(false));
		walletsDefinition.SetDefs(jsonConfig.GetField("wallet").Print(false));
	}
}
