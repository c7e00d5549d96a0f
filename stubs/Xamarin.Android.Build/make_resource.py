#!/usr/bin/env python3
# Stands in for Xamarin.Android's resource build (the Resource.designer.cs step): copies a project's Resources
# folder with lowercased file names, runs Debian's aapt on it (and on the library projects' folders) and writes
# aapt's R.java as a C# `partial class Resource` with the names in the case the source files had.
# Usage: make_resource.py --res DIR --manifest FILE --namespace NS --out DIR [--library]
#        [--lib RESDIR=NAMESPACE ...] [--aapt aapt] [--framework framework-res.apk]
import argparse, os, re, shutil, subprocess, sys

# aapt's type names and the nested class names Xamarin gives them.
CLASSES = {"attr": "Attribute", "anim": "Animation", "bool": "Boolean", "dimen": "Dimension", "integer": "Integer",
           "array": "Array", "interpolator": "Interpolator", "transition": "Transition", "fraction": "Fraction"}
KEYWORDS = set("abstract as base bool break byte case catch char checked class const continue decimal default delegate "
               "do double else enum event explicit extern false finally fixed float for foreach goto if implicit in int "
               "interface internal is lock long namespace new null object operator out override params private "
               "protected public readonly ref return sbyte sealed short sizeof stackalloc static string struct switch "
               "this throw true try typeof uint ulong unchecked unsafe ushort using virtual void volatile while".split())


def copy_lowercase(src, dst):
    """Copies src to dst with lowercased folder and file names; gives {(type, lowercase name): source name}."""
    names = {}
    shutil.rmtree(dst, ignore_errors=True)
    for folder in sorted(os.listdir(src)):
        if folder.startswith(".") or not os.path.isdir(os.path.join(src, folder)):
            continue
        kind = folder.lower().split("-")[0]
        os.makedirs(os.path.join(dst, folder.lower()), exist_ok=True)
        for name in sorted(os.listdir(os.path.join(src, folder))):
            if name.startswith("."):
                continue
            target = os.path.join(dst, folder.lower(), name.lower())
            if os.path.exists(target):
                sys.exit(f"{os.path.join(src, folder, name)}: error: another file has the name {name.lower()}")
            shutil.copyfile(os.path.join(src, folder, name), target)
            if kind != "values":
                stem = name.split(".")[0]
                names[(kind, stem.lower())] = stem
    return names


def aapt(args, manifest, folders, gen):
    shutil.rmtree(gen, ignore_errors=True)
    os.makedirs(gen)
    command = [args.aapt, "package", "-f", "-M", manifest]
    for folder in folders:
        command += ["-S", folder]
    command += ["--auto-add-overlay", "-I", args.framework, "-J", gen]
    run = subprocess.run(command, capture_output=True, text=True)
    sys.stderr.write(run.stderr)
    if run.returncode != 0:
        sys.exit(f"error: aapt failed ({run.returncode})")
    for root, _, files in os.walk(gen):
        if "R.java" in files:
            with open(os.path.join(root, "R.java"), encoding="utf-8") as f:
                return parse(f.read())
    sys.exit("error: aapt wrote no R.java")


def parse(java):
    """R.java as {type: [(name, value)]}, value an int string or a list of them (styleable arrays)."""
    java = re.sub(r"/\*.*?\*/", "", java, flags=re.S)
    types = {}
    for kind, body in re.findall(r"public static final class (\w+) \{(.*?)\n    \}", java, flags=re.S):
        fields = types.setdefault(kind, [])
        for array, name, value in re.findall(r"public static (?:final )?int(\[\])? (\w+)\s*=\s*([^;]*);", body):
            fields.append((name, re.findall(r"0x[0-9a-fA-F]+|\d+", value) if array else value.strip()))
    return types


def csharp_name(name):
    return "@" + name if name in KEYWORDS else name


def class_name(kind):
    return CLASSES.get(kind, kind[:1].upper() + kind[1:])


def write(types, args, libraries):
    const = "public static int" if args.library else "public const int"
    lines = ["// Made at build time by stubs/Xamarin.Android.Build/make_resource.py from aapt's R.java"
             f" for {os.path.basename(os.path.normpath(args.res))}; do not edit.",
             "#pragma warning disable 1591", f"namespace {args.namespace}", "{", "    public partial class Resource", "    {"]
    if not args.library:
        lines.append("        /// <summary>Gives each library project's Resource fields the ids they have in this app.</summary>")
        lines.append("        public static void UpdateIdValues()")
        lines.append("        {")
        for namespace, lib_types in libraries:
            for kind, fields in sorted(lib_types.items()):
                for name, _ in fields:
                    member = f"{class_name(kind)}.{csharp_name(name)}"
                    lines.append(f"            global::{namespace}.Resource.{member} = global::{args.namespace}.Resource.{member};")
        lines.append("        }")
    for kind, fields in sorted(types.items()):
        lines += ["", f"        public partial class {class_name(kind)}", "        {"]
        if args.library:
            lines.append(f"            static {class_name(kind)}() {{ global::Android.Runtime.ResourceIdManager.UpdateIdValues(); }}")
        for name, value in fields:
            if isinstance(value, list):
                lines.append(f"            public static int[] {csharp_name(name)} = new int[] {{ {', '.join(value)} }};")
            else:
                lines.append(f"            {const} {csharp_name(name)} = {value};")
        lines.append("        }")
    lines += ["    }", "}", ""]
    return "\n".join(lines)


def renamed(types, names):
    return {kind: [(names.get((kind, name), name), value) for name, value in fields] for kind, fields in types.items()}


def main():
    parser = argparse.ArgumentParser()
    parser.add_argument("--res", required=True)
    parser.add_argument("--manifest", required=True)
    parser.add_argument("--namespace", required=True)
    parser.add_argument("--out", required=True)
    parser.add_argument("--library", action="store_true")
    parser.add_argument("--lib", action="append", default=[])
    parser.add_argument("--aapt", default="aapt")
    parser.add_argument("--framework", default="/usr/share/android-framework-res/framework-res.apk")
    args = parser.parse_args()

    names = copy_lowercase(args.res, os.path.join(args.out, "res"))
    folders = [os.path.join(args.out, "res")]
    libraries = []
    for i, lib in enumerate(args.lib):
        res, namespace = lib.rsplit("=", 1)
        folder = os.path.join(args.out, "lib", str(i), "res")
        lib_names = copy_lowercase(res, folder)
        for key, name in lib_names.items():
            names.setdefault(key, name)
        folders.append(folder)
        # The library's own fields: its folder alone through aapt, as the library project builds it.
        manifest = os.path.join(args.out, "lib", str(i), "AndroidManifest.xml")
        with open(manifest, "w") as f:
            f.write('<manifest xmlns:android="http://schemas.android.com/apk/res/android" package="library.resources" />\n')
        lib_types = aapt(args, manifest, [folder], os.path.join(args.out, "lib", str(i), "gen"))
        libraries.append((namespace, renamed(lib_types, lib_names)))

    types = renamed(aapt(args, args.manifest, folders, os.path.join(args.out, "gen")), names)
    text = write(types, args, libraries)
    target = os.path.join(args.out, "Resource.Designer.cs")
    if not os.path.exists(target) or open(target, encoding="utf-8").read() != text:
        with open(target, "w", encoding="utf-8") as f:
            f.write(text)


if __name__ == "__main__":
    main()
