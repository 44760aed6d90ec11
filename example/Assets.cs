// The start plays the engine's part: it loads the assets a Unity project would hold.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using UnityEngine;
using UnityEngine.Audio;

namespace Example
{
    /// <summary>
    /// GlobalSettings, WeaponSystem and the Weapons from src/Resources/GameData.json. Every clip,
    /// sprite and animation clip is a blank placeholder named after its field.
    /// </summary>
    public class Assets
    {
        public GlobalSettings Settings;
        public WeaponSystem WeaponSystem;
        public Dictionary<string, Weapon> Weapons = new Dictionary<string, Weapon>();
        public AudioMixer Mixer = new AudioMixer { name = "Mixer" };
        public SdkProxy.AdvertiseSettingsInstaller AdvertiseSettings = ScriptableObject.CreateInstance<SdkProxy.AdvertiseSettingsInstaller>();

        public static Assets Load()
        {
            var assets = new Assets();
            // The mixer asset's exposed volumes start at 0 dB, full volume.
            assets.Mixer.SetFloat("MusicVol", 0f);
            assets.Mixer.SetFloat("SoundVol", 0f);
            string path = Path.Combine(AppContext.BaseDirectory, "Resources", "GameData.json");
            using (var data = JsonDocument.Parse(File.ReadAllText(path)))
            {
                JsonElement root = data.RootElement;
                var named = new Dictionary<string, UnityEngine.Object>();
                assets.Settings = ScriptableObject.CreateInstance<GlobalSettings>();
                assets.WeaponSystem = ScriptableObject.CreateInstance<WeaponSystem>();
                named["WeaponSystem"] = assets.WeaponSystem;
                foreach (var w in root.GetProperty("Weapons").EnumerateObject())
                {
                    var weapon = ScriptableObject.CreateInstance<Weapon>();
                    weapon.name = w.Name;
                    assets.Weapons[w.Name] = weapon;
                    named[w.Name] = weapon;
                }
                foreach (var w in root.GetProperty("Weapons").EnumerateObject())
                {
                    Fill(assets.Weapons[w.Name], w.Value, named);
                }
                Fill(assets.WeaponSystem, root.GetProperty("WeaponSystem"), named);
                Fill(assets.Settings, root.GetProperty("GlobalSettings"), named);
            }
            return assets;
        }

        private static void Fill(object target, JsonElement json, Dictionary<string, UnityEngine.Object> named)
        {
            foreach (var field in target.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                if (json.TryGetProperty(field.Name, out var value))
                {
                    field.SetValue(target, Read(field.FieldType, value, named));
                }
                else if (IsPlaceholder(field.FieldType))
                {
                    field.SetValue(target, Placeholder(field.FieldType, field.Name));
                }
                else if (field.FieldType.IsArray && IsPlaceholder(field.FieldType.GetElementType()))
                {
                    var array = Array.CreateInstance(field.FieldType.GetElementType(), 1);
                    array.SetValue(Placeholder(field.FieldType.GetElementType(), field.Name), 0);
                    field.SetValue(target, array);
                }
            }
        }

        private static bool IsPlaceholder(Type type)
        {
            return type == typeof(AudioClip) || type == typeof(Sprite) || type == typeof(AnimationClip);
        }

        public static UnityEngine.Object Placeholder(Type type, string name)
        {
            var placeholder = (UnityEngine.Object)Activator.CreateInstance(type);
            placeholder.name = name;
            return placeholder;
        }

        private static object Read(Type type, JsonElement value, Dictionary<string, UnityEngine.Object> named)
        {
            if (typeof(UnityEngine.Object).IsAssignableFrom(type))
            {
                return named[value.GetString()];
            }
            if (type.IsEnum)
            {
                return Enum.Parse(type, value.GetString());
            }
            if (type.IsArray || type.IsGenericType)
            {
                Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                var items = value.EnumerateArray().Select(v => Read(element, v, named)).ToList();
                var array = Array.CreateInstance(element, items.Count);
                for (int i = 0; i < items.Count; i++)
                {
                    array.SetValue(items[i], i);
                }
                return type.IsArray ? array : Activator.CreateInstance(type, array);
            }
            if (type.IsClass && type != typeof(string))
            {
                object item = Activator.CreateInstance(type);
                Fill(item, value, named);
                return item;
            }
            return value.Deserialize(type);
        }
    }
}
