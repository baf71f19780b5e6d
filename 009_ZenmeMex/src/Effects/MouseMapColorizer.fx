// Source of MouseMapColorizer.ps (ps_2_0; compile on Windows with: fxc /T ps_2_0 /E main /Fo MouseMapColorizer.ps MouseMapColorizer.fx).
// The .ps beside it is this shader's bytecode, assembled by hand from the listing below.
//   dcl t0.xy
//   dcl_2d s0
//   texld r0, t0, s0
//   mul r1, c0, r0.w
//   mov oC0, r1

sampler2D input : register(s0);     // the mouse map: intensity in alpha
float4 filtercolor : register(c0);  // MouseMapColorizer.Filtercolor, the one-colour palette

float4 main(float2 uv : TEXCOORD) : COLOR
{
    float4 color = tex2D(input, uv);
    return filtercolor * color.a;
}
