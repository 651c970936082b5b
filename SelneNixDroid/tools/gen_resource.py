#!/usr/bin/env python3
"""Runs aapt over the app's resources and writes R's ids as C# `partial class Resource` nested
classes beside the committed Resource.Designer.cs (what Xamarin.Android's build does).
Usage: gen_resource.py <project dir> <obj dir> <output .cs>"""
import os, re, shutil, subprocess, sys

proj, obj, out = sys.argv[1:4]
stage = os.path.join(obj, "aapt", "res")
gen = os.path.join(obj, "aapt", "gen")
shutil.rmtree(os.path.join(obj, "aapt"), ignore_errors=True)

# aapt accepts only lower-case file names; Xamarin keeps the file's own case in Resource.
names = {}
for root, _, files in os.walk(os.path.join(proj, "Resources")):
    rel = os.path.relpath(root, os.path.join(proj, "Resources"))
    os.makedirs(os.path.join(stage, rel), exist_ok=True)
    for f in files:
        base = f.split(".")[0]
        names[base.lower()] = base
        shutil.copy(os.path.join(root, f), os.path.join(stage, rel, f.lower()))
os.makedirs(gen)
subprocess.check_call(["aapt", "package", "-f", "-m", "-J", gen,
                       "-M", os.path.join(proj, "AndroidManifest.xml"),
                       "-S", stage, "-S", os.path.join(proj, "..", "stubs", "Android", "Resources"),
                       "--auto-add-overlay", "-I", "/usr/share/android-framework-res/framework-res.apk"])

rjava = open(os.path.join(gen, "nl", "miverex", "selnenix", "R.java")).read()
designer = open(os.path.join(proj, "src", "Resource.Designer.cs")).read()
committed = set(re.findall(r"public const int (\w+)", designer))
kinds = {"id": "Id", "layout": "Layout", "drawable": "Drawable", "mipmap": "Mipmap", "anim": "Animation",
         "menu": "Menu", "string": "String", "style": "Style", "color": "Color", "dimen": "Dimension",
         "array": "Array", "attr": "Attribute", "xml": "Xml"}
files = {"layout", "drawable", "mipmap", "anim", "menu", "xml"}

lines = ['[assembly: global::Android.Runtime.ResourceDesigner("SelneNix.Droid.Resource", IsApplication = true)]',
         "", "namespace SelneNix.Droid", "{", "\tpublic partial class Resource", "\t{"]
for kind, body in re.findall(r"public static final class (\w+) \{(.*?)\n    \}", rjava, re.S):
    fields = re.findall(r"public static final int (\w+)=(0x[0-9a-f]+);", body)
    fields = [(names.get(n, n) if kind in files else n.replace(".", "_"), v) for n, v in fields]
    fields = [(n, v) for n, v in fields if not (kind == "xml" and n in committed)]
    if not fields:
        continue
    lines += ["\t\tpublic partial class %s" % kinds[kind], "\t\t{"]
    lines += ["\t\t\tpublic const int %s = %d;" % (n, int(v, 16)) for n, v in fields]
    lines += ["\t\t}"]
lines += ["\t}", "}", ""]
open(out, "w").write("\n".join(lines))
