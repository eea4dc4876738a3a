(*
 * The library's example: runs each of its jobs once on a small union and record and prints
 * what comes back.
 *)
open System
open Newtonsoft.Json
open Newtonsoft.Json.Serialization
open Lantenix.Common.NewtonSoft
open Lantenix.Common.Utilities

type Shade = Red | Green
type Paint = { Shade: Shade; Coats: ForceJson<int> }

let flattenValue = Func<obj, obj>(fun wrapper -> wrapper.GetType().GetProperty("Value").GetValue wrapper)
let paint = { Shade = Green; Coats = ForceJson 5 }

let caseSettings = JsonSerializerSettings(Converters = [| FSharpCaseConverter() |])
printfn "FSharpCaseConverter: %s" (JsonConvert.SerializeObject({ Shade = Green; Coats = null }, caseSettings))
printfn "  read back: %A" (JsonConvert.DeserializeObject<Paint>("""{"Shade":"Red"}""", caseSettings).Shade)

let resolverSettings = JsonSerializerSettings(ContractResolver = FSharpCaseContractResolver(CamelCasePropertyNamesContractResolver()))
printfn "FSharpCaseContractResolver: %s" (JsonConvert.SerializeObject({ Shade = Red; Coats = null }, resolverSettings))

let flattenSettings = JsonSerializerSettings(Converters = [| FSharpCaseConverter(); FlattenJsonConverter<ForceJson<obj>>(flattenValue) |])
printfn "FlattenJsonConverter: %s" (JsonConvert.SerializeObject(paint, flattenSettings))
for json in [ """{"Shade":"Green","Coats":5}"""; """{"Shade":"Green","Coats":{"Value":5}}""" ] do
    printfn "  read back from %s: %A" json (JsonConvert.DeserializeObject<Paint>(json, flattenSettings).Coats.Value)

let flattenResolver = FlattenJsonContractResolver<ForceJson<obj>>(DefaultContractResolver(), flattenValue)
printfn "FlattenJsonContractResolver: %s" (JsonConvert.SerializeObject(ForceJson 7, JsonSerializerSettings(ContractResolver = flattenResolver)))

printfn "ForceJson: %d, printed \"%O\", null printed \"%O\"" (ForceJson<int>.op_Implicit paint.Coats) paint.Coats (ForceJson<string> null)

FSharpCaseConverter.AddToDefaultSettings()
printfn "FSharpCaseConverter.AddToDefaultSettings: %s" (JsonConvert.SerializeObject Red)
FlattenJsonConverter<ForceJson<obj>>.AddToDefaultSettings flattenValue
printfn "FlattenJsonConverter.AddToDefaultSettings: %s" (JsonConvert.SerializeObject paint)

let tracer: ISerializeToTraceString = SerializeToTraceStringJson()
printfn "SerializeToTraceStringJson:\n%s" (tracer.Serialize paint)
