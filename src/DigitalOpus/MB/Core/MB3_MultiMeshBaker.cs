/*
 * Declares option enums in this namespace: where baked output goes, log verbosity, lightmap UV2
 * handling, validation depth and which texture packing algorithm to use. They hold no logic, and
 * each value's integer comes from its position starting at zero, so reordering them changes
 * serialized values.
 */
using UnityEngine;
using DigitalOpus.MB.Core;

namespace DigitalOpus.MB.Core{
    public enum MB2_OutputOptions
    {
        bakeIntoSceneObject,
        bakeMeshAssetsInPlace,
        bakeIntoPrefab,
    }

    public enum MB2_LogLevel
    {
        none
    ,   error
    ,   warn
    ,   info
    ,   debug
    ,   trace
    }

    public enum MB2_LightmapOptions {
    	preserve_current_lightmapping,	//menu_options_reuse_existing_also_preserve_scale_and_offset
    	ignore_UV2,						//menu_options_ignore_mesh_lightmap_data
    	copy_UV2_unchanged,				//menu_options_copy_uv2_unchanged
    	generate_new_UV2_layout,		//menu_options_generate_new_lightmap_static_meshes
    	copy_UV2_unchanged_to_separate_rects    //menu_copy_UV2_to_separate_rects
    }

    public enum MB2_ValidationLevel
    {
        none
    ,   quick
    ,   robust
    }

    public enum MB2_PackingAlgorithmEnum
    {
        UnitysPackTextures,
        MeshBakerTexturePacker,
        MeshBakerTexturePacker_Fast
    }
}
