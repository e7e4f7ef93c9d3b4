// A fact is anything WW2T holds and dispatches commands to (its public Command_<action> methods, see FactDispatcher)
public interface Fact
{
}
