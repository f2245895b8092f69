using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using UnityEngine;
using Xunit;

/// <summary>
/// Jobs 17 and 18: the serializer library and Nullable.
/// </summary>
public class serializer_tests
{
    public enum Kind { A, B, C }

    [Serializable]
    public class Data
    {
        public int i;
        public long l;
        public float f;
        public string s;
        public Kind k;
        public int[] a;
        public List<string> list;
        public Vector3 v;
    }

    [Serializable]
    public class Node
    {
        public int value;
    }

    [Serializable]
    public class Special : Node
    {
        public int extra;
    }

    [Serializable]
    public class Pair
    {
        public Node first;
        public Node second;
    }

    public class Thing : Nullable { }

    static JSONObject Obj(params (string name, JSONObject value)[] fields)
    {
        JSONObject json = JSONObject.CreateJSONObject();
        foreach (var (name, value) in fields) json.AddField(name, value);
        return json;
    }

    [Fact]
    public void ToJSON_and_createFromJSON_carry_every_kind_of_field()
    {
        var data = new Data { i = -7, l = 3000000000, f = 1.5f, s = "text", k = Kind.C, a = new[] { 1, 2 }, list = new List<string> { "x", "y" }, v = new Vector3(1, 2, 3) };
        var serializer = new JSONObjectSerializer();
        JSONObject json = serializer.ToJSON(data);
        Assert.Equal("3000000000", json.GetField("l").str);
        var back = (Data)serializer.createFromJSON(typeof(Data), json);
        Assert.Equal((-7, 3000000000L, 1.5f, "text", Kind.C), (back.i, back.l, back.f, back.s, back.k));
        Assert.Equal(new[] { 1, 2 }, back.a);
        Assert.Equal(new[] { "x", "y" }, back.list);
        Assert.Equal((1f, 2f, 3f), (back.v.x, back.v.y, back.v.z));
    }

    [Fact]
    public void A_number_before_its_definition_is_the_same_instance_of_the_type_named()
    {
        JSONObject definition = Obj(("__serialRefID", JSONObject.CreateJSONNumber(7)),
            ("__unity_componentType", JSONObject.CreateJSONString(typeof(Special).AssemblyQualifiedName)),
            ("value", JSONObject.CreateJSONNumber(5)), ("extra", JSONObject.CreateJSONNumber(6)));
        JSONObject tree = Obj(("first", JSONObject.CreateJSONNumber(7)), ("second", definition));
        var serializer = new JSONObjectSerializer { creatingTypeCallback = JSONObjectSerializer.originalCreatingType };
        serializer.traverseForInternalId(tree);
        var pair = (Pair)serializer.createFromJSON(typeof(Pair), tree);
        Assert.Same(pair.first, pair.second);
        Assert.Equal((5, 6), (pair.first.value, ((Special)pair.first).extra));
    }

    [Fact]
    public void A_missing_field_raises_SerializationException()
    {
        Assert.Throws<SerializationException>(() => new JSONObjectSerializer().createFromJSON(typeof(Node), Obj()));
    }

    [Fact]
    public void A_Nullable_is_true_and_a_null_one_false()
    {
        Thing thing = new Thing(), none = null;
        Assert.True(thing ? true : false);
        Assert.False(none ? true : false);
    }
}
