(*
 * One test for each job of the library, then the rules and error paths it rests on. They share
 * the global JsonConvert.DefaultSettings, so they stay in one class, which xunit runs one test
 * after another, and each test sets it back to null when it ends.
 *)
module Lantenix.Common.NewtonSoft.Tests

open System
open Newtonsoft.Json
open Newtonsoft.Json.Serialization
open Xunit
open Lantenix.Common.NewtonSoft
open Lantenix.Common.Utilities

type Shade = Red | Green
type Paint = { Shade: Shade }
type Point = { X: int; Y: int }
type Boxed = { A: ForceJson<int>; B: int }

let flattenValue = Func<obj, obj>(fun wrapper -> wrapper.GetType().GetProperty("Value").GetValue wrapper)
let withConverter (converter: JsonConverter) = JsonSerializerSettings(Converters = [| converter |])

type Tests() =
    interface IDisposable with
        member _.Dispose() = JsonConvert.DefaultSettings <- null

    [<Fact>]
    member _.``FSharpCaseConverter writes a case as its name and reads it back``() =
        let settings = withConverter (FSharpCaseConverter())
        Assert.Equal("""{"Shade":"Green"}""", JsonConvert.SerializeObject({ Shade = Green }, settings))
        Assert.Equal({ Shade = Green }, JsonConvert.DeserializeObject<Paint>("""{"Shade":"Green"}""", settings))

    [<Fact>]
    member _.``FSharpCaseConverter reading an unknown case name throws``() =
        Assert.Throws<InvalidOperationException>(fun () ->
            JsonConvert.DeserializeObject<Shade>("\"Blue\"", withConverter (FSharpCaseConverter())) |> ignore)

    [<Fact>]
    member _.``FSharpCaseConverter claims non-generic unions only``() =
        let converter = FSharpCaseConverter()
        Assert.True(converter.CanConvert typeof<Shade>)
        Assert.False(converter.CanConvert typeof<Paint>)
        Assert.False(converter.CanConvert typeof<int option>)

    [<Fact>]
    member _.``FSharpCaseConverter.AddToDefaultSettings adds one converter and keeps earlier settings``() =
        JsonConvert.DefaultSettings <- fun () -> JsonSerializerSettings(Formatting = Formatting.Indented)
        FSharpCaseConverter.AddToDefaultSettings()
        FSharpCaseConverter.AddToDefaultSettings()
        let settings = JsonConvert.DefaultSettings.Invoke()
        Assert.Equal(Formatting.Indented, settings.Formatting)
        Assert.Single(settings.Converters |> Seq.filter (fun c -> c :? FSharpCaseConverter)) |> ignore

    [<Fact>]
    member _.``FSharpCaseContractResolver converts unions and leaves other types to the successor``() =
        let settings = JsonSerializerSettings(ContractResolver = FSharpCaseContractResolver(CamelCasePropertyNamesContractResolver()))
        Assert.Equal("""{"shade":"Red"}""", JsonConvert.SerializeObject({ Shade = Red }, settings))

    [<Fact>]
    member _.``FlattenJsonConverter writes the inner value and reads it back bare or from an object``() =
        let settings = withConverter (FlattenJsonConverter<ForceJson<obj>>(flattenValue))
        Assert.Equal("""{"A":5,"B":2}""", JsonConvert.SerializeObject({ A = ForceJson 5; B = 2 }, settings))
        for json in [ """{"A":5,"B":2}"""; """{"A":{"Value":5},"B":2}""" ] do
            let boxed = JsonConvert.DeserializeObject<Boxed>(json, settings)
            Assert.Equal((5, 2), (boxed.A.Value, boxed.B))

    [<Fact>]
    member _.``FlattenJsonConverter reads a complex inner type from its object``() =
        let settings = withConverter (FlattenJsonConverter<ForceJson<obj>>(flattenValue))
        let forced = JsonConvert.DeserializeObject<ForceJson<Point>>("""{"X":1,"Y":2}""", settings)
        Assert.Equal({ X = 1; Y = 2 }, forced.Value)

    [<Fact>]
    member _.``FlattenJsonConverter needs a flattenValue and a generic T``() =
        Assert.Throws<ArgumentNullException>(fun () -> FlattenJsonConverter<ForceJson<obj>>(null) |> ignore) |> ignore
        Assert.Throws<InvalidOperationException>(fun () -> FlattenJsonConverter<int>(flattenValue) |> ignore) |> ignore

    [<Fact>]
    member _.``FlattenJsonConverter.AddToDefaultSettings adds one converter and keeps earlier settings``() =
        JsonConvert.DefaultSettings <- fun () -> JsonSerializerSettings(Formatting = Formatting.Indented)
        FlattenJsonConverter<ForceJson<obj>>.AddToDefaultSettings flattenValue
        FlattenJsonConverter<ForceJson<obj>>.AddToDefaultSettings flattenValue
        let settings = JsonConvert.DefaultSettings.Invoke()
        Assert.Equal(Formatting.Indented, settings.Formatting)
        Assert.Single(settings.Converters |> Seq.filter (fun c -> c :? FlattenJsonConverter<ForceJson<obj>>)) |> ignore
        Assert.Equal("7", JsonConvert.SerializeObject(ForceJson 7))

    [<Fact>]
    member _.``FlattenJsonContractResolver flattens wrappers and leaves other types to the successor``() =
        let resolver = FlattenJsonContractResolver<ForceJson<obj>>(CamelCasePropertyNamesContractResolver(), flattenValue)
        let settings = JsonSerializerSettings(ContractResolver = resolver)
        Assert.Equal("""{"a":5,"b":2}""", JsonConvert.SerializeObject({ A = ForceJson 5; B = 2 }, settings))
        Assert.Equal(42, JsonConvert.DeserializeObject<ForceJson<int>>("""{"Value":42}""", settings).Value)

    [<Fact>]
    member _.``ForceJson converts back to its value and prints it, empty for null``() =
        Assert.Equal(3, ForceJson<int>.op_Implicit (ForceJson 3))
        Assert.Equal("3", ForceJson(3).ToString())
        Assert.Equal("", ForceJson<string>(null).ToString())

    [<Fact>]
    member _.``SerializeToTraceStringJson renders indented JSON under the default settings``() =
        FSharpCaseConverter.AddToDefaultSettings()
        let tracer: ISerializeToTraceString = SerializeToTraceStringJson()
        Assert.Equal(sprintf "{%s  \"Shade\": \"Red\"%s}" Environment.NewLine Environment.NewLine, tracer.Serialize { Shade = Red })
