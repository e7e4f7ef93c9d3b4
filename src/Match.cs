/*
 * Persists a match record and its current scenario. Save writes the scenario to a file whose name
 * encodes the match, scenario, turn, phase, side letter and command index. It then stores that
 * name in lastSave or lastAutosave and either sends the record through the web service (WAN play)
 * or writes it as XML to the matches directory. Load reads that XML, picks the scenario file from
 * lastAutosave, lastSave or the starting scenarioName, and attaches the loaded scenario.
 * IsInitialized and Remove register and unregister that scenario with ww2t.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using System.Collections.Generic;
using Newtonsoft.Json;
public class Match : AbstractFact{
    public string name;
    public string scenarioName;
    public string lastAutosave;
    public string lastSave;
    public string hostRole;

    /// <summary>
    /// Not serialized: the scenario lives in its own file, found again through lastSave,
    /// lastAutosave or scenarioName.
    /// </summary>
    [XmlIgnore]
	public Scenario scenario;
    [XmlIgnore]
    public string scenarioFileName;
    [XmlIgnore]
    public bool isTransient;

    /// <summary>
    /// XmlSerializer builds instances through this constructor, so every match read by Load or
    /// LoadMatchFile is non-transient.
    /// </summary>
    public Match(){
    	isTransient = false;
    }

    public Match(string name_, string scenarioName_, string hostRole_, bool isClient_){
        name = name_;
        scenarioName = scenarioName_;
        hostRole = hostRole_;
        lastAutosave = string.Empty;
        lastSave = string.Empty;
        isTransient = isClient_;
    }

    public Match(string name_, string scenarioName_, string hostRole_){
        name = name_;
        scenarioName = scenarioName_;
        hostRole = hostRole_;
        lastAutosave = string.Empty;
        lastSave = string.Empty;
        isTransient = false;
    }

    /// <summary>
    /// The base runs first; the scenario then becomes ww2t's current scenario before being added to
    /// it.
    /// </summary>
    public override void IsInitialized(){
        base.IsInitialized();
        ww2t.scenario = scenario;
        ww2t.Add(scenario);
    }

    public override void Remove(){
        ww2t.Remove(scenario);
    }

    public static void SaveAs(Match match, string fileName, ViewManager vM, ref string scenarioMD5){
        match.name = fileName;
        Save(match, vM, ref scenarioMD5, false);
    }

    public static void Save(Match match, ViewManager vM, ref string scenarioMD5, bool isAutosave){
        vM.Log("Saving Match...");
        string generatedScenarioFileName = string.Empty;
        if(match.scenario != null){
            string tempOne = (match.scenario.attacker == WW2T.ACTOR_ATTACKER) ? "a" : "d";
            // Example: match m1, scenario Hill, turn 3, phase "Fire Phase", side a, command 2
            // gives m1_Hill_3_Fire_Phase_a_2; only spaces in the phase name become underscores.
            generatedScenarioFileName = match.name + "_" + match.scenario.name + "_" + match.scenario.turn + "_" + match.scenario.phaseName.Replace(' ', '_') + "_" + tempOne + "_" + match.scenario.commandIndex;
            generatedScenarioFileName = generatedScenarioFileName.Trim();
            Scenario.SaveScenario(match.scenario, isAutosave ? Game.CONFIG[Game.CONFIG_DIR_AUTOSAVE] : Game.CONFIG[Game.CONFIG_DIR_SCENARIOS], generatedScenarioFileName, vM, ref scenarioMD5);
        }

        // Transient matches still save the scenario file but record no lastSave or lastAutosave
        // and write no match record; with no scenario, the recorded name becomes empty.
        if(!match.isTransient){
        	if(isAutosave){
        		match.lastAutosave = generatedScenarioFileName;
        	}else{
  	      		match.lastSave = generatedScenarioFileName;
        	}
			if(vM.game.ww2t.scenarioPlayer.multiPlayerChoice == Scenario.MULTIPLAYER_TYPE_WAN){
				vM.game.ww2t.webService.SaveMatch(match.name, match.lastSave, match.lastAutosave);
			}else{
		 		string serializedMatch = Game.SerializeObject(match, new XmlSerializer(typeof(Match)));
				using(StreamWriter matchOutFile = new StreamWriter(Game.CONFIG[Game.CONFIG_DIR_MATCHES] + match.name)){
					matchOutFile.Write(serializedMatch);
		        }
	        }
    	}
        vM.Log("Match saved");
    }

    public static Match Load(ViewManager vM, string name, ref string scenarioMD5, bool fromAutosave){
        vM.Log("Loading Match... ");
        string matchXML;
        using(StreamReader inputStream = new StreamReader(Path.Combine(Game.CONFIG[Game.CONFIG_DIR_MATCHES], name))){
            matchXML = inputStream.ReadToEnd();
        }
        Match match = (Match)Game.DeserializeObject(matchXML, new XmlSerializer(typeof(Match)));
        match.scenarioFileName = match.scenarioName;
        string scenariosDir = Game.CONFIG[Game.CONFIG_DIR_SCENARIOS];
        // Precedence is autosave (only when fromAutosave and it is set), then lastSave, then
        // scenarioName. For example, lastSave X with an empty lastAutosave loads X from the
        // scenarios directory even when fromAutosave is true.
        if(match.lastSave != string.Empty){
        	match.scenarioFileName = match.lastSave;
        	scenariosDir = Game.CONFIG[Game.CONFIG_DIR_SCENARIOS];  
        }
        if(fromAutosave && match.lastAutosave != string.Empty){
        	match.scenarioFileName = match.lastAutosave;
        	scenariosDir = Game.CONFIG[Game.CONFIG_DIR_AUTOSAVE];
        }
        match.scenario = Scenario.LoadScenario(match.scenarioFileName, vM, ref scenarioMD5, scenariosDir);
        vM.Log("Match loaded");
        return (match);
    }

    /// <summary>
    /// Reads only the match record: scenario and scenarioFileName stay unset.
    /// </summary>
    public static Match LoadMatchFile(string name){
        string matchXML;
        using(StreamReader inputStream = new StreamReader(Path.Combine(Game.CONFIG[Game.CONFIG_DIR_MATCHES], name))){
            matchXML = inputStream.ReadToEnd();
        }
        Match match = (Match)Game.DeserializeObject(matchXML, new XmlSerializer(typeof(Match)));

        return (match);
    }
}
