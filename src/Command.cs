/*
 * Turns one tokenized command line into fields: index, actor and action first, then three optional
 * flags, then method arguments. Any exception, such as a non-numeric index or fewer than three
 * tokens, is caught and reported through hasParsingError instead of being thrown.
 */
using System;

public class Command : AbstractFact
{
    public int index;
    public string actor;
    public string action;
    public string methodParameters;
    public bool isLogged;
    public bool doSendOverNetwork;
    public bool isShownInLog; 
    public bool hasParsingError;

    private string[] parameters;
    public string[] methodParametersOnly;


    // --- constructor ---

    public Command(string[] parameters_)
    {
        // Assigned before the try so it is empty rather than null when no arguments follow or
        // parsing fails.
        this.methodParameters = string.Empty;

        try
        {
            this.hasParsingError = false;
            this.parameters = parameters_;
            this.index = int.Parse(this.parameters[0].Trim());
            this.actor = this.parameters[1].Trim();
            this.action = this.parameters[2].Trim();
            if (this.parameters.Length > 3)
            {
                // Only the trimmed text True or true sets a flag, and any other text leaves it
                // false. The flags at positions 3 to 5 are read in order, so each one is read only
                // if all earlier positions are present.
                this.isLogged = this.parameters[3].Trim() == "True" || this.parameters[3].Trim() == "true" ? true : false;
                if (this.parameters.Length > 4)
                {
                    this.doSendOverNetwork = this.parameters[4].Trim() == "True" || this.parameters[4].Trim() == "true" ? true : false;
                    if (this.parameters.Length > 5)
                    {
                        this.isShownInLog = this.parameters[5].Trim() == "True" || this.parameters[5].Trim() == "true" ? true : false;
                        if (this.parameters.Length > 6)
                        {
                            // Tokens from position 6 on are the method arguments, kept untrimmed
                            // both as an array and as joined text with a trailing space each; for
                            // example, tokens a and b give "a b ".
                            this.methodParametersOnly = new string[this.parameters.Length - 6];
                            for (int i = 6; i < this.parameters.Length; ++i)
                            {
                                this.methodParametersOnly[i -6] = this.parameters[i];
                                this.methodParameters += this.parameters[i] + " ";
                            }
                        }
                    }
                }
            }
        } 
        catch (Exception fe)
        {
            this.hasParsingError = true;
            Game.DefNull(fe);
            UnityEngine.Debug.Log("Could not parse command");
        }
    }

    // --- public ---

    public void AddSendMessageString(string blabla)
    {
    }
}
