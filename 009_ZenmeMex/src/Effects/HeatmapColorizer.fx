// Source of HeatmapColorizer.ps (ps_2_0; compile on Windows with: fxc /T ps_2_0 /E main /Fo HeatmapColorizer.ps HeatmapColorizer.fx).
// The .ps beside it is this shader's bytecode, assembled by hand from the listing below.
//   def c0, 0, 0.5, 0, 0
//   dcl t0.xy
//   dcl_2d s0
//   dcl_2d s1
//   texld r0, t0, s0
//   mov r1, c0
//   mov r1.x, r0.x
//   texld r2, r1, s1
//   mov oC0, r2

sampler2D input : register(s0);    // the heat map: grey level, black where hottest, white where no click
sampler2D palette : register(s1);  // the horizontal palette brush (HeatmapColorizer.Palette): offset 0 hottest

float4 main(float2 uv : TEXCOORD) : COLOR
{
    float4 color = tex2D(input, uv);
    return tex2D(palette, float2(color.r, 0.5));
}
