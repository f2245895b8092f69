/*
 * Round-trips plain [Serializable] classes through JSONObjectSerializer's ToJSON and
 * createFromJSON, and checks shared references, cycles, forward references by id, named subtypes,
 * a missing field and Nullable's truth test. Data holds one field of each kind, Node and Special
 * give a declared type and a subtype, Pair and Link give sharing and a cycle, and Obj builds a
 * tree by hand.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.Serialization;
using UnityEngine;
using Xunit;

/// <summary>
/// The serializer library and Nullable.
/// </summary>
public class serializer_tests
{
    public enum Kind { A, B, C }

    /// <summary>
    /// Besides int and string it has a long above int's range, ulong's maximum, a float, an enum,
    /// an array, a List and the Vector3 struct.
    /// </summary>
    [Serializable]
    public class Data
    {
        public int i;
        public long l;
        public ulong u;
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

    /// <summary>
    /// Its extra field comes back only when the Special named in the JSON is created in place of
    /// the declared Node.
    /// </summary>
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

    [Serializable]
    public class Link
    {
        public Link next;
    }

    public class Thing : Nullable { }

    /// <summary>
    /// Adds the fields in the given order, which puts the id reference ahead of its definition in
    /// the forward-reference test; with no arguments it gives an object with no fields.
    /// </summary>
    static JSONObject Obj(params (string name, JSONObject value)[] fields)
    {
        JSONObject json = JSONObject.CreateJSONObject();
        foreach (var (name, value) in fields) json.AddField(name, value);
        return json;
    }

    [Fact]
    public void ToJSON_and_createFromJSON_carry_every_kind_of_field()
    {
        // Under de-DE a decimal comma could appear, so the "1.5" check shows that ToJSON writes
        // numbers without the culture's separator; createFromJSON also runs before the culture is
        // switched back.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        var data = new Data { i = -7, l = 3000000000, u = ulong.MaxValue, f = 1.5f, s = "text", k = Kind.C, a = new[] { 1, 2 }, list = new List<string> { "x", "y" }, v = new Vector3(1, 2, 3) };
        var serializer = new JSONObjectSerializer();
        JSONObject json = serializer.ToJSON(data);
        Assert.Equal(("3000000000", "1.5"), (json.GetField("l").str, json.GetField("f").str));
        var back = (Data)new JSONObjectSerializer().createFromJSON(typeof(Data), json);
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Assert.Equal((-7, 3000000000L, ulong.MaxValue, 1.5f, "text", Kind.C), (back.i, back.l, back.u, back.f, back.s, back.k));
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
        // first holds only the id 7. It comes ahead of the object under second, which defines id 7
        // as a Special with value 5 and extra 6.
        JSONObject tree = Obj(("first", JSONObject.CreateJSONNumber(7)), ("second", definition));
        var serializer = new JSONObjectSerializer { creatingTypeCallback = JSONObjectSerializer.originalCreatingType };
        // The tree is traversed for ids before createFromJSON, and the result puts the same
        // Special in both fields.
        serializer.traverseForInternalId(tree);
        var pair = (Pair)serializer.createFromJSON(typeof(Pair), tree);
        Assert.Same(pair.first, pair.second);
        Assert.Equal((5, 6), (pair.first.value, ((Special)pair.first).extra));

        JSONObject inline = Obj(("__objectType", JSONObject.CreateJSONString(typeof(Special).AssemblyQualifiedName)),
            ("value", JSONObject.CreateJSONNumber(5)), ("extra", JSONObject.CreateJSONNumber(6)));
        Assert.Equal(6, ((Special)serializer.createFromJSON(typeof(Node), inline)).extra);
    }

    [Fact]
    public void Shared_objects_and_cycles_are_written_once_and_come_back_shared()
    {
        var node = new Node { value = 3 };
        var pair = (Pair)new JSONObjectSerializer().createFromJSON(typeof(Pair), new JSONObjectSerializer().ToJSON(new Pair { first = node, second = node }));
        Assert.Same(pair.first, pair.second);
        var link = new Link();
        link.next = new Link { next = link };
        // link and link.next point at each other; the cycle comes back with back.next.next being
        // back itself.
        var back = (Link)new JSONObjectSerializer().createFromJSON(typeof(Link), new JSONObjectSerializer().ToJSON(link));
        Assert.Same(back, back.next.next);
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
