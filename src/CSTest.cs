/*
 * Test client packet with packet id 5 that carries one string, Name, as protobuf field 1; Clear
 * resets nothing.
 */
using System;
using DalviRia;
using ProtoBuf;

[Serializable]
[ProtoContract(Name = @"CSTest")]
public class CSTest : CSPacketBase
{

    public override int Id
    {
        get { return 5; }
    }

    [ProtoMember(1)]
    public string Name { get; set; }

    public override void Clear()
    {
    }
}
