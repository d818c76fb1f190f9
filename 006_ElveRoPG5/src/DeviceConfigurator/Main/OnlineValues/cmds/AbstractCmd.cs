/*
 * Base for commands that run one action on two typed arguments.
 */
namespace ElveRo.PG5.DeviceConfigurator.Main.OnlineValues.cmds
{
    abstract class AbstractCmd<TParam1, TParam2>
    {
        internal abstract void Excecute(TParam1 param1, TParam2 param2);
    }
}
