// Stand-in of the WaveWarp camera image effect (RedBossSkill turns it on and off on the model camera): draws nothing, only `enabled` is used.
using UnityEngine;

public partial class WaveWarp : Behaviour
{
}
